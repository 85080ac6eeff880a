namespace CyriRen
{
   /// <summary>
   /// A Ship whose parts are all drawn plain white, like StarkWall. Made instead of Ship when the
   /// saved ship is named "StarkShip".
   /// </summary>
   class StarkShip : Ship
   {
      protected override void Init()
      {
         base.Init();
         Name = "Stark Ship";
      }

      public override void Attach(Entity A, Vector AttLoc, double AttAng)
      {
         base.Attach(A, AttLoc, AttAng);
         A.Texture = new Texture("White");
      }
   }
}

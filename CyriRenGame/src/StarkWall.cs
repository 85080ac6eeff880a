/*
 * A static map wall in plain white with a square collision shape.
 */
namespace CyriRen
{
   [MapEntity]
   class StarkWall : Entity
   {
      protected override void Init()
      {
         base.Init();
         Name = "Stark Wall";
         Texture = new Texture("CyriRenBasics.White");
         Static = true;
         CollisionMap = CollisionMapSquare;
      }
   }
}

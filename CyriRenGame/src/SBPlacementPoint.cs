/*
 * A static marker that draws the pivot indicator with an origin cross over it at the same spot.
 */
namespace CyriRen
{
   internal class SBPlacementPoint : Entity
   {
      Texture ExtraTex;

      protected override void Init()
      {
         ExtraTex = new Texture("CyriRenBasics.OriginCross");
         Texture = new Texture("ShipBuilder.PivotIndicator");

         base.Init();
         DrawOrder = 12000;
         Solid = false;
         Static = true;
      }

      /// <summary>
      /// Both sprites share location, rotation and scale, and base.Draw is not called.
      /// </summary>
      public override void Draw( SpriteCache Cache )
      {
         if (Visible)
         {
            Cache.AddWorldSprite(ref Texture, Location, Rotation, Scale);

            Cache.AddWorldSprite( ref ExtraTex, Location, Rotation, Scale );
         }
      }
   }
}

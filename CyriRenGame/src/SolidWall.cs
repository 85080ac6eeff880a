/*
 * A static map wall drawn with a generic box texture and given a square collision shape.
 */
namespace CyriRen
{
   [MapEntity]
   class SolidWall : Entity
   {
      protected override void Init()
      {
         base.Init();
         Name = "Solid Wall";
         Texture = new Texture("CyriRenBasics.GenBox");
         Static = true;
         CollisionMap = CollisionMapSquare;
      }
   }
}

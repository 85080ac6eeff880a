/*
 * A static map block drawn in plain white that nothing collides with.
 */
namespace CyriRen
{
   [MapEntity]
   class StarkFakeWall : Entity
   {
      protected override void Init()
      {
         base.Init();
         Name = "Stark Fake Wall";
         Texture = new Texture("White");
         Static = true;
         Solid = false;
      }
   }
}

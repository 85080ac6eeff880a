/*
 * A flame sprite whose visibility and animation follow Active. The animation starts only on the
 * update where Active turns true and stops when it turns false, with WasActive holding the
 * previous state.
 */
namespace CyriRen
{
   internal class EngineExhaust : Entity
   {
      public bool Active;
      private bool WasActive;
      public string FlameType = "Red Flame";

      public override void Update( double DT )
      {
         base.Update(DT);
         if (Active)
         {
            if (!WasActive)
            {
               PlayAnimation(FlameType);
               Visible = true;
            }
            WasActive = true;
         } else {
            if (WasActive)
            {
               StopAnimation();
               Visible = false;
            }
            WasActive = false;
         }
      }

      protected override void Init()
      {
         base.Init();
         Solid = false;
         Name = "Engine Exhaust";
         AnimationSet = "ShipParts.EngineAni";
         DrawOrder = -1;
         // Stays hidden and non-solid until an engine switches it on.
         Visible = false;
         TextureOffset = new Vector(0,.5);
      }
   }
}

/*
 * A weapon part whose FireShot launches a StandardMissile with zero offset, angle and speed,
 * leaving the missile's own thrust to move it. Init sets its look, its stats and its shape maps.
 */
using System;
using System.Drawing;
using CyriRen;

namespace CyriRen
{
    class MissilePod : Weapon
    {
        protected override void Init()
        {
            base.Init();

            Name = "Missile Pod";
            this.Texture = @".\images\MissilePod.tga";
            this.Icon = @".\images\MissilePodIcon.tga";
            this.FireTime = 2;
            this.TextureSize = new Size(1, 2);
            this.Mass = 1;
            this.HP = 15;
            ListOrder = 26;
            // A rhombus with sides of length 1: from (-0.5, 0) to (0, 0.866) is sqrt(0.25 + 0.75)
            // = 1.
            CollisionMap = new Vector[] { new Vector(-.5, 0), new Vector(0, .5 * Math.Sqrt(3))
                , new Vector(.5, 0), new Vector(0, -.5 * Math.Sqrt(3)) };
            ClearanceMap = new Vector[] { new Vector(-0.25, 0.5), new Vector(-0.25, 100), new Vector(0.25, 100), new Vector(0.25, 0.5) };
            AttachPoints = new Vector[] { new Vector(-.5, 0), new Vector(.5, 0) };
        }

        public override void FireShot()
        {
            MakeShot("StandardMissile", new Vector(0, 0), 0, 0);
        }
    }
}

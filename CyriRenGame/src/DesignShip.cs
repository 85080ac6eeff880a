/*
 * Keeps the link graph of a ship design: every ShipPart gets a PartLink record naming up to 12
 * touching parts and the attach-point indices that meet. Links are made when a part is attached or
 * built from a plan, by finding attach points at exactly the same position, and are removed on
 * detach; RebuildAttachPoints then recounts shared points for drawing. The first design entity is
 * the root: CanRemovePiece checks reachability from it, and SaveToPlan walks out from it to write
 * text lines that BuildFromPlan reads back. LinkRemaining and ShipPlan are scratch state for those
 * walks.
 */
using System;
using System.Collections.Generic;

namespace CyriRen
{
   class DesignShip : DesignGroup
   {
      List<PartLink> PartLinks = new List<PartLink>();
      List<ShipPart> LinkRemaining = new List<ShipPart>();

      List<AttachPoint> AttachPoints = new List<AttachPoint>();
      
      private struct AttachPoint
      {
         public Vector Location;
         public byte NumberAttached;
      }

      /// <summary>
      /// The three arrays run in parallel: slot i holds a neighbour, this part's touching point and
      /// the neighbour's touching point. Because arrays are references, they can be filled through
      /// a foreach copy of the struct.
      /// </summary>
      private struct PartLink
      {
         public ShipPart Part;
         public ShipPart[] Attached;
         public byte[] AttachPoint;
         public byte[] ChildAttachPoint;
      }



      /// <summary>
      /// Built only inside SaveToPlan, in depth-first order, so an entry's list index is the parent
      /// number written for its children.
      /// </summary>
      private List<ShipPlanEntry> ShipPlan;
      private struct ShipPlanEntry
      {
         public ShipPart Part;
         public int Parent;
         public byte ParentAttachPoint;
         public byte ChildAttachPoint;
         public byte AttachAngle;
         public byte UseButton;
         public string Options;
      }

      double HP=0;

      protected override void Init()
      {
         base.Init();

         Name = "Ship";
      }

      public override void Attach( Entity A, Vector AttLoc, double AttAng )
      {
         base.Attach( A, AttLoc, AttAng );

         if (A is ShipPart)
         {
            AddToLinks(A as ShipPart);
            RebuildAttachPoints();
         }
      }

      /// <summary>
      /// Each attach point is placed using the part's rotation and location, then compared with
      /// every point of every other part. A match records the link both ways: A's point 0 meeting
      /// B's point 2 stores (B, 0, 2) for A and (A, 2, 0) for B. The break ends the search on that
      /// one part only, so a single point can join several parts.
      /// </summary>
      private void AddToLinks( ShipPart A )
      {
         PartLink PL = new PartLink();
         PL.Part = A;
         PL.Attached = new ShipPart[12];
         PL.ChildAttachPoint = new byte[12];
         PL.AttachPoint = new byte[12];
         PartLinks.Add(PL);

         for (byte a = 0; a < A.AttachPoints.Length; a++)
         {
            Vector MyAP = A.AttachPoints[a] + A.Rotation + A.Location;

            foreach (Entity E in DesignEntities)
            {
               ShipPart B = E as ShipPart;
               if (B != null && B!=A)
               {
                  for (byte b = 0; b < B.AttachPoints.Length; b++)
                  {
                     Vector HisAP = B.AttachPoints[b] + B.Rotation + B.Location;
                     if (MyAP == HisAP)
                     {
                        AddLink(A, B, a, b);
                        AddLink(B, A, b, a);
                        break;
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Fills the first empty slot of Recipient's record. When all 12 slots are used, or Recipient
      /// has no record, the link is not stored.
      /// </summary>
      private void AddLink( ShipPart Recipient, ShipPart New, byte PAP, byte CAP )
      {
         foreach (var a in PartLinks)
         {
            if (a.Part == Recipient)
            {
               for (int b = 0; b < a.Attached.Length; b++)
               {
                  if (a.Attached[b] == null)
                  {
                     a.Attached[b] = New;
                     a.AttachPoint[b] = PAP;
                     a.ChildAttachPoint[b] = CAP;
                     return;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Removes the part's own record and nulls every slot that names it, so no walk can reach it
      /// afterwards.
      /// </summary>
      public override void Detach( Entity A )
      {
         base.Detach( A );

         if (A is ShipPart)
         {
            for (int a = 0; a < PartLinks.Count; a++)
               if (PartLinks[a].Part == A)
               {
                  PartLinks.RemoveAt( a );
                  break;
               }

            for (int a = 0; a < PartLinks.Count; a++)
            {
               for (int b = 0; b < 12; b++)
               {
                  if( PartLinks[a].Attached[b] == A )
                     PartLinks[a].Attached[b] = null;
               }
            }
            RebuildAttachPoints();
         }
      }

      /// <summary>
      /// Returns true only if every other part stays reachable from the root once Target is gone.
      /// Target is left out of LinkRemaining, so the fill never passes through it. For a chain
      /// root–A–B, removing A leaves B unreached and gives false. The root and null are never
      /// removable.
      /// </summary>
      public bool CanRemovePiece( ShipPart Target )
      {
         if (Target == null || Target == DesignEntities[0])
            return false;

         LinkRemaining.Clear();
         foreach (Entity E in DesignEntities)
            LinkRemaining.Add(E as ShipPart);

         LinkRemaining.Remove(Target);

         RemovePieceTest(DesignEntities[0] as ShipPart);
         return (LinkRemaining.Count == 0);
      }

      /// <summary>
      /// Depth-first fill that only enters parts still listed, so each part is visited once and
      /// cycles end.
      /// </summary>
      private void RemovePieceTest( ShipPart SP )
      {
         LinkRemaining.Remove(SP);

         foreach( var a in PartLinks )
         {
            if (a.Part == SP)
               foreach (ShipPart b in a.Attached)
               {
                  bool ShouldProcess = false;
                  foreach (ShipPart c in LinkRemaining)
                     if (c == b)
                     {
                        ShouldProcess = true;
                        break;
                     }

                  if (ShouldProcess)
                     RemovePieceTest(b);
               }
         }
      }

      /// <summary>
      /// Line format: type, parent line, parent point, child point, angle step, use button, then
      /// options. A parent index that is not below the current line clears the design, restores the
      /// pose and stops. The ship sits at Vector.Empty with zero rotation while parts are placed.
      /// </summary>
      public void BuildFromPlan( string[] Plan )
      {
         Vector OL = Location;
         double OA = Rotation;
         Location = Vector.Empty;
         Rotation = 0;

         ShipPart[] Parts = new ShipPart[Plan.Length];

         for (int a = 0; a < Plan.Length; a++)
         {
            string[] Fields = Plan[a].Split(' ');
            Parts[a] = DesignMake( Fields[0] ) as ShipPart;

            if (a > 0)
            {
               if (int.Parse(Fields[1]) >= a)
               {
                  this.Log("MakeFromPlan Error: Part #"+a+" has invalid parent index");
                  Clear();
                  Location = OL;
                  Rotation = OA;
                  return;
               }
               int Par = int.Parse(Fields[1]);
               int PAP = int.Parse(Fields[2]);
               int CAP = int.Parse(Fields[3]);
               int AAng = int.Parse(Fields[4]);

               Vector AttLoc = Parts[Par].Location + (Parts[Par].AttachPoints[PAP] + Parts[Par].Rotation);

               // Places the child so that its own point, combined with the new angle, lands on the
               // parent's point. Angle steps are π/12, so a step of 6 gives π/2.
               Parts[a].Location = AttLoc
                       - (Parts[a].AttachPoints[CAP]
                          + (AAng * Math.PI / 12));
               Parts[a].Rotation = AAng * Math.PI / 12;
               
            }

            // Each line needs at least six fields, and the Parse calls throw on non-numeric text.
            Parts[a].UseButton = byte.Parse(Fields[5]);

            for (int b = 6; b < Fields.Length; b++)
               Parts[a].LoadOption(b - 6, Fields[b]);

            AddToLinks(Parts[a]);

            HP += Parts[a].HP;
         }

         Location = OL;
         Rotation = OA;

         RebuildAttachPoints();
       }

      /// <summary>
      /// Parents are written before their children, so each parent index names an earlier line.
      /// Parts the walk cannot reach are not written.
      /// </summary>
      public List<string> SaveToPlan()
      {
         ShipPlan = new List<ShipPlanEntry>();

         // The root gets parent 0 and zero points; the loader skips these fields for the first
         // line, but reads its use button.
         AddToPlan(DesignEntities[0] as ShipPart, 0,0,0,(DesignEntities[0] as ShipPart).UseButton);

         List<string> Out = new List<string>();

         foreach (var a in ShipPlan)
         {
            Out.Add(a.Part.EntityType + " " + a.Parent + " " + a.ParentAttachPoint + " " + a.ChildAttachPoint + " " + a.AttachAngle + " " + a.UseButton + " " + a.Options);
         }
         ShipPlan.Clear();
         ShipPlan = null;
         return Out;
      }

      /// <summary>
      /// The angle step is rotation × 12 / π rounded, so π/2 gives 6. Options are SaveOption(0),
      /// SaveOption(1) and so on up to the first null, joined by spaces. The entry is added before
      /// its neighbours are visited so that the visited check sees it.
      /// </summary>
      private void AddToPlan( ShipPart SP, int Parent, byte PAP, byte CAP, byte UB )
      {
         ShipPlanEntry SPE;
         SPE.Part = SP;
         SPE.Parent = Parent;
         SPE.ParentAttachPoint = PAP;
         SPE.ChildAttachPoint = CAP;

         SPE.AttachAngle = (byte)( Math.Round( 12 * (double)SP.Rotation / Math.PI ) );
         SPE.UseButton = UB;
         
         string OutL = "";
         int a;
         for (a = 0; SP.SaveOption(a)!=null ; a++)
         {
            OutL += SP.SaveOption( a );
            OutL+=" ";
         }
         SPE.Options = OutL.Trim();

         ShipPlan.Add(SPE);
         int MyP = ShipPlan.Count - 1;

         foreach( var b in PartLinks )
         {
            if (b.Part == SP)
            {
               for (int c = 0; c < b.Attached.Length; c++)
               {
                  bool Processed = false;
                  ShipPart Target = b.Attached[c];
                  if (Target != null)
                  {
                     foreach (var d in ShipPlan)
                     {
                        if (d.Part == Target)
                        {
                           Processed = true;
                           break;
                        }
                     }

                     if (!Processed)
                     {
                        AddToPlan(Target, MyP, b.AttachPoint[c], b.ChildAttachPoint[c], Target.UseButton);
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Counts how many parts have an attach point at each position. Draw marks positions with a
      /// count above one.
      /// </summary>
      public void RebuildAttachPoints()
      {
         AttachPoints.Clear();

         foreach (Entity E in DesignEntities)
         {
            ShipPart SP = E as ShipPart;
            if (SP != null)
               foreach (Vector v in SP.AttachPoints)
               {
                  Vector APoint = SP.Location + (v + SP.Rotation);
                  
                  bool New = true;

                  for (int a = 0; a < AttachPoints.Count; a++)
                     if (APoint == AttachPoints[a].Location)
                     {
                        AttachPoints[a] = new AttachPoint {Location = AttachPoints[a].Location, NumberAttached = (byte)(AttachPoints[a].NumberAttached+1)};
                        New = false;
                     }

                  if (New)
                  {
                     AttachPoints.Add( new AttachPoint { Location = APoint, NumberAttached = 1 } );
                  }
               }
         }
      }

      protected Texture DiscTexture = new Texture("ShipParts.Disc");

      public override void Draw( SpriteCache Cache )
      {
         base.Draw( Cache );
         if (Visible)
         {
            foreach (AttachPoint a in AttachPoints)
            {
               // Stored positions are ship-relative, so the ship's own rotation and location are
               // applied when drawing.
               if( a.NumberAttached > 1 )
                  Cache.AddWorldSprite( ref DiscTexture, a.Location + Rotation + Location, Rotation, Scale * .75 );
            }
         }
      }

      public override void Destroy()
      {
         base.Destroy();
         if (PartLinks != null)
         {
            PartLinks.Clear();
            PartLinks = null;
         }
         if (ShipPlan != null)
         {
            ShipPlan.Clear();
            ShipPlan = null;
         }
         if (LinkRemaining != null)
         {
            LinkRemaining.Clear();
            LinkRemaining = null;
         }
      }
   }
}

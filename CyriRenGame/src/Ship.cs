/*
 * Ships are groups of parts joined where their attach points coincide, steered by one-update drive
 * commands and built from text plans. When a part is attached, the ship adds its HP to its own,
 * records in PartLinks which neighbours share its attach points, and recounts shared points so
 * Draw can show joint discs. CanRemovePiece walks those links from the first part to check that
 * the rest stays connected. BuildFromPlan creates parts line by line, and ShipFile keeps named
 * plans in a text file between Init and Close.
 */
using System;
using System.Collections.Generic;

namespace CyriRen
{
    class Ship : Group, Damageable
    {
        /// <summary>
        /// One distinct attach point position in ship space and how many parts have an attach point
        /// exactly there; a count above 1 marks a joint that Draw shows.
        /// </summary>
        struct AttachPoint
        {
            public Vector Location;
            public byte NumberAttached;
        }

        /// <summary>
        /// Adjacency record for one part. Slot i names a neighbour, the attach point index this
        /// part uses and the neighbour's attach point index. The arrays have 12 fixed slots and
        /// empty slots are null. Because the arrays are shared references, writing into them
        /// through a copy of this struct changes the stored record.
        /// </summary>
        struct PartLink
        {
            public ShipPart Part;
            public ShipPart[] Attached;
            public byte[] AttachPoint;
            public byte[] ChildAttachPoint;
        }
        List<PartLink> PartLinks = new List<PartLink>();
        /// <summary>
        /// Scratch list for CanRemovePiece; it holds the parts not yet reached by the walk from the
        /// first part.
        /// </summary>
        List<ShipPart> LinkRemaining = new List<ShipPart>();
        List<AttachPoint> AttachPoints = new List<AttachPoint>();
        //Collisions
        public double HP
        {
            get => _HP;
            set => _HP = value;
        }
        //Engine
        public int DriveDir = 0;
        /// <summary>
        /// Drive command that Engine.ShouldFire and TurretCore read.
        /// </summary>
        public int DriveTurn = 0;
        /// <summary>
        /// Brake is one-shot: Update applies it once and then clears it.
        /// </summary>
        public bool Brake = false;
        protected double BrakePower = 25;
        //Other
        protected Texture DiscTexture = new Texture("ShipParts.Disc");

        /// <summary>
        /// Ship HP starts at 0 and grows by each attached part's HP. The ship is destroyed only
        /// once HP drops below zero, so exactly 0 survives.
        /// </summary>
        public void Damage(Entity Damager, Entity Responsible, double Amount)
        {
            HP -= Amount;
            if (HP < 0)
                Destroy();
        }

        private double _HP;
        private double SpinDecay;
        protected string[] AutoPlan;
        private double MaxSpin = 3;

        protected override void Init()
        {
            base.Init();
            Name = "Ship";
            Location = Vector.Empty;
            CanInfluence = true;
        }

        /// <summary>
        /// A ship given an AutoPlan builds itself from it when deployed; with no plan it starts
        /// empty.
        /// </summary>
        public override void Deploy()
        {
            if (AutoPlan != null && AutoPlan.Length > 0)
                BuildFromPlan(AutoPlan);
        }

        public override void Update(double DT)
        {
            base.Update(DT);

            // Commands last a single update because they are cleared after the base update, so
            // they must be set again before the next one.
            DriveTurn = 0;
            DriveDir = 0;

            // Spin is kept within ±MaxSpin (3) before decay and braking.
            if (Spin > MaxSpin)
                Spin = MaxSpin;
            if (Spin < -MaxSpin)
                Spin = -MaxSpin;

            // Decay moves Spin toward zero by SpinDecay*DT and snaps it to zero when that step
            // would overshoot. Example: with SpinDecay 2 and DT 0.1, Spin 0.15 becomes 0 and Spin
            // 0.5 becomes 0.3.
            if (Math.Abs(Spin) < SpinDecay * DT)
                Spin = 0;
            else if (Spin > 0)
                Spin -= SpinDecay * DT;
            else if (Spin < 0)
                Spin += SpinDecay * DT;

            if (Brake)
            {
                // Braking removes BrakePower*DT of momentum, so heavier ships lose less speed per
                // second. Example: Mass 5, DT 0.1 and speed 3 give (15 - 2.5) / 5 = 2.5. A result
                // below zero stops the ship. Direction is kept by rescaling the normalized
                // velocity.
                double NewSpeed = (Velocity.Magnitude * Mass - BrakePower * DT) / Mass;
                if (NewSpeed < 0)
                    NewSpeed = 0;
                Velocity = Velocity.Normalized * NewSpeed;

                // Spin is braked the same way toward zero from either side and is clamped so it
                // never changes sign.
                if (Spin > 0)
                {
                    NewSpeed = (Spin * Mass - BrakePower * DT) / Mass;
                    if (NewSpeed < 0)
                        NewSpeed = 0;
                    Spin = NewSpeed;
                }
                else if (Spin < 0)
                {
                    NewSpeed = (Spin * Mass + BrakePower * DT) / Mass;
                    if (NewSpeed > 0)
                        NewSpeed = 0;
                    Spin = NewSpeed;
                }

                Brake = false;
            }
        }

        /// <summary>
        /// Only ShipParts add HP and links; any other entity is handled by the base Attach alone.
        /// Links are matched against parts already among Children, so each call finds the joints
        /// between the new part and earlier ones, and records them in both directions.
        /// </summary>
        public override void Attach(Entity A, Vector AttLoc, double AttAng)
        {
            base.Attach(A, AttLoc, AttAng);
            if (A is ShipPart)
            {
                HP += (A as ShipPart).HP;
                AddToLinks(A as ShipPart);
                RebuildAttachPoints();
            }
        }

        /// <summary>
        /// Each attach point of the new part is moved into ship space and compared, by exact
        /// equality, with every attach point of every other part. A match records the link on both
        /// parts. Within one neighbour only the first matching point is taken for a given point of
        /// the new part.
        /// </summary>
        void AddToLinks(ShipPart A)
        {
            PartLink PL = new PartLink();
            PL.Part = A;
            PL.Attached = new ShipPart[12];
            PL.ChildAttachPoint = new byte[12];
            PL.AttachPoint = new byte[12];
            PartLinks.Add(PL);

            for (byte i = 0; i < A.AttachPoints.Length; i++)
            {
                Vector AC1 = A.AttachPoints[i] + A.Rotation + A.Location;
                foreach (Entity E in Children)
                {
                    ShipPart SP = E as ShipPart;
                    if (SP != null && SP != A)
                        for (byte i2 = 0; i2 < SP.AttachPoints.Length; i2++)
                        {
                            Vector AC2 = SP.AttachPoints[i2] + SP.Rotation + SP.Location;
                            if (AC1 == AC2)
                            {
                                AddLink(A, SP, i, i2);
                                AddLink(SP, A, i2, i);
                                break;
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Fills the first empty slot of the recipient's 12; if all 12 are full, the link is not
        /// recorded. The recipient is found by scanning PartLinks, so it must already have its
        /// record, which AddToLinks adds before linking.
        /// </summary>
        void AddLink(ShipPart Recipient, ShipPart New, byte PAP, byte CAP)
        {
            foreach (PartLink LL in PartLinks)
                if (LL.Part == Recipient)
                {
                    for (int i = 0; i < LL.Attached.Length; i++)
                        if (LL.Attached[i] == null)
                        {
                            LL.Attached[i] = New;
                            LL.AttachPoint[i] = PAP;
                            LL.ChildAttachPoint[i] = CAP;
                            return;
                        }
                }
        }

        /// <summary>
        /// Removes the part's own record, then blanks every slot that points at it in the other
        /// records, leaving gaps that AddLink can reuse, and recounts the attach points.
        /// </summary>
        public override void Detach(Entity A)
        {
            base.Detach(A);
            if (A is ShipPart)
            {
                for (int i = 0; i < PartLinks.Count; i++)
                    if (PartLinks[i].Part == A)
                    {
                        PartLinks.RemoveAt(i);
                        break;
                    }
                foreach (PartLink LL in PartLinks)
                    for (int i = 0; i < 12; i++)
                        if (LL.Attached[i] == A)
                            LL.Attached[i] = null;
                RebuildAttachPoints();
            }
        }

        /// <summary>
        /// Check the structure of a ship to see if a piece is removable.
        /// </summary>
        /// <param name="Target">The ShipPart in question.  May be null.</param>
        /// <returns>True if the part may be removed without orphaning other parts</returns>
        public bool CanRemovePiece(ShipPart Target)
        {
            //We can't remove a null piece.
            //We can't remove the first (core) piece.
            if (Target == null || Target == Children[0])
                return false;

            //Clear our temporary list, setup again, and remove target
            LinkRemaining.Clear();
            foreach (Entity E in Children)
                LinkRemaining.Add(E as ShipPart);
            LinkRemaining.Remove(Target);

            //Remove pieces, so remainder is linked to removed piece
            RemovePieceTest(Children[0] as ShipPart);

            //If we have any remaining pieces, our piece is part of a closed group
            //which prevents removal, because we only scan from the first added piece
            //which will subsequently try to link through the piece we're trying to remove
            return LinkRemaining.Count == 0;
        }

        /// <summary>
        /// Depth-first walk over PartLinks. Each reached part leaves LinkRemaining, and its
        /// neighbours still listed are visited. The target was removed beforehand, so the walk
        /// never passes through it. Example: for a Core-Rod-Booster chain, testing the Rod leaves
        /// the Booster unreached, so removal is refused, while testing the Booster leaves nothing.
        /// </summary>
        void RemovePieceTest(ShipPart SP)
        {
            LinkRemaining.Remove(SP);
            foreach (PartLink PL in PartLinks)
                if (PL.Part == SP)
                    foreach (ShipPart SPx in PL.Attached)
                    {
                        bool stay = false;
                        foreach (ShipPart SPy in LinkRemaining)
                            if (SPy == SPx)
                            {
                                stay = true;
                                break;
                            }
                        if (stay)
                            RemovePieceTest(SPx);
                    }
        }

        /// <summary>
        /// Starts the action of every usable part bound to Button. CeaseFire mirrors this with
        /// ActionEnd, so the same button ends what Fire started.
        /// </summary>
        public virtual void Fire(byte Button)
        {
            foreach (Entity E in Children)
            {
                ShipPart SP = E as ShipPart;
                if (SP != null && SP.Usable && SP.UseButton == Button)
                {
                    SP.ActionStart();
                }
            }
        }

        public virtual void CeaseFire(byte Button)
        {
            foreach (Entity E in Children)
            {
                ShipPart SP = E as ShipPart;
                if (SP != null && SP.Usable && SP.UseButton == Button)
                {
                    SP.ActionEnd();
                }
            }
        }
        /// <summary>
        /// Each plan line holds, separated by spaces: type name, parent index, parent attach point,
        /// child attach point, angle, use button, then part options. During the build the ship sits
        /// at the origin with no rotation, so part positions come out in ship space. Its place is
        /// restored afterwards, on the error path too.
        /// </summary>
        public void BuildFromPlan(string[] Plan)
        {
            Vector FLoc = Location;
            double FRot = Rotation;
            Location = Vector.Empty;
            Rotation = 0;

            ShipPart[] AA = new ShipPart[Plan.Length];
            for (int i = 0; i < Plan.Length; i++)
            {
                string[] a = Plan[i].Split(' ');
                AA[i] = Entity.Make(a[0]) as ShipPart;

                // The first line is the root part: its parent, attach point and angle fields are
                // not read, but field 5, the button, still is.
                if (i > 0)
                {
                    // A parent must be an earlier line, since only those parts exist and are
                    // placed; otherwise the ship is cleared and the build stops.
                    if (int.Parse(a[1]) >= i)
                    {
                        Log("MakeFromPlan Error: Part #" + i + " has invalid parent index");
                        Clear();
                        Location = FLoc;
                        Rotation = FRot;
                        return;
                    }
                    int parent = int.Parse(a[1]);
                    int PAP = int.Parse(a[2]);
                    int CAP = int.Parse(a[3]);
                    int angle = int.Parse(a[4]);

                    // Angle counts steps of π/12, so 6 is a quarter turn and 12 a half turn. The
                    // child is placed so its chosen attach point, turned by that angle, lands
                    // exactly on the parent's chosen point. This is the same sum AddToLinks later
                    // compares.
                    Vector PAL = AA[parent].Location + (AA[parent].AttachPoints[PAP] + AA[parent].Rotation);
                    AA[i].Location = PAL - (AA[i].AttachPoints[CAP] + (angle * Math.PI / 12));
                    AA[i].Rotation = angle * Math.PI / 12;
                }

                AA[i].UseButton = byte.Parse(a[5]);

                // Fields from index 6 on go to LoadOption as options 0, 1 and so on; for an engine
                // these are its DriveDir and DriveTurn.
                for (int i2 = 6; i2 < a.Length; i2++)
                    AA[i].LoadOption(i2 - 6, a[i2]);

                // Attach is called for every part as it is built, so link matching in AddToLinks
                // sees only the parts added before it. The ship moves onto its centre of mass as
                // parts come, so the place is given relative to it.
                Attach(AA[i], AA[i].Location - Location, AA[i].Rotation);
            }

            // Parts get the World and are deployed only after every part is attached, so each part
            // deploys with the whole ship already built.
            foreach (Entity E in Children)
            {
                E.World = World;
                E.Deploy();
            }
            Location = FLoc;
            Rotation = FRot;
        }

        /// <summary>
        /// Rebuilt from scratch on each attach and detach. Every attach point of every part is
        /// moved into ship space and merged with an equal position already listed. Example: two
        /// rods joined end to end share one point counted 2, while their free ends count 1 each.
        /// </summary>
        public void RebuildAttachPoints()
        {
            AttachPoints.Clear();
            foreach (Entity E in Children)
            {
                ShipPart SP = E as ShipPart;
                if (SP != null)
                    foreach (Vector AC in SP.AttachPoints)
                    {
                        Vector AC2 = SP.Location + (AC + SP.Rotation);
                        bool New = true;
                        for (int i = 0; i < AttachPoints.Count; i++)
                            if (AC2 == AttachPoints[i].Location)
                            {
                                AttachPoints[i] = new AttachPoint()
                                {
                                    Location = AttachPoints[i].Location,
                                    NumberAttached = (byte)(AttachPoints[i].NumberAttached + 1)
                                };
                                New = false;
                            }
                        if (New)
                            AttachPoints.Add(new AttachPoint()
                            {
                                Location = AC2,
                                NumberAttached = 1
                            });
                    }
            }
        }

        /// <summary>
        /// A disc is drawn at each point shared by two or more parts. It is moved into world space
        /// with the ship's rotation and location and sized at three quarters of the ship's scale.
        /// </summary>
        public override void Draw(SpriteCache Cache)
        {
            base.Draw(Cache);
            if (Visible)
                foreach (AttachPoint AC in AttachPoints)
                    if (AC.NumberAttached > 1)
                        Cache.AddWorldSprite(ref DiscTexture, AC.Location + Rotation + Location, Rotation, Scale / 4 * 3);
        }

        /// <summary>
        /// The link lists are nulled after the base destroy, so the link methods must not be called
        /// on a destroyed ship.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            if (PartLinks != null)
            {
                PartLinks.Clear();
                PartLinks = null;
            }
            if (LinkRemaining != null)
            {
                LinkRemaining.Clear();
                LinkRemaining = null;
            }
        }
    }
    /// <summary>
    /// Ship that stays in place. Each update it drops velocity and acceleration, folds pending
    /// Torque into Spin itself within ±1, and clears Torque before the ship update runs. Example:
    /// Torque 10 over DT 0.05 adds 0.5 to Spin.
    /// </summary>
    class TurretShip : Ship
    {
        double SpinLimit = 1;

        public override void Update(double DT)
        {
            Velocity = Vector.Empty;
            Spin += Torque * DT;
            if (Math.Abs(Spin) > SpinLimit)
                if (Spin > 0)
                    Spin = SpinLimit;
                else
                    Spin = -SpinLimit;
            Torque = 0;
            Acceleration = Vector.Empty;

            base.Update(DT);
        }
    }
    /// <summary>
    /// Rhombus-shaped part with attach points at its left and right tips; ListOrder 0 puts it first
    /// in the inventory order.
    /// </summary>
    class Core : ShipPart
    {
        protected override void Init()
        {
            base.Init();
            TextureSize = 2;
            CollisionMap = new Vector[]
            {
                new Vector(0, 1 / Math.Sqrt(3)),
                new Vector(1, 0),
                new Vector(0, -1 / Math.Sqrt(3)),
                new Vector(-1, 0),
            };
            AttachPoints = new Vector[]
            {
                new Vector(-1, 0),
                new Vector(1, 0)
            };
            Mass = 2;
            HP = 20;
            Name = "Core";
            Texture = new Texture("ShipParts.Core");
            Icon = "ShipParts.IconsA.Core";
            ListOrder = 0;
        }
    }
    /// <summary>
    /// Turns its ship with a torque of 10 against the sign of DriveTurn each update, with no linear
    /// force.
    /// </summary>
    class TurretCore : Core
    {
        public override void Update(double DT)
        {
            base.Update(DT);
            Ship ParentShip = Parent as Ship;
            if (ParentShip != null)
            {
                if (ParentShip.DriveTurn < 0)
                    ParentShip.ApplyForce(Vector.Empty, 10);
                else if (ParentShip.DriveTurn > 0)
                    ParentShip.ApplyForce(Vector.Empty, -10);
            }
        }
    }
    /// <summary>
    /// Counted list of spare parts for the ship builder. GUIUpdate is raised on every change and is
    /// never cleared here. List returns a new array each call, so adding or removing through it
    /// leaves Parts unchanged.
    /// </summary>
    class ShipBuilderInventory : CyriRenObject
    {
        Universe Universe;
        public bool GUIUpdate;
        List<SparePart> Parts = new List<SparePart>();

        public ShipBuilderInventory(Universe U)
        {
            Universe = U;
        }

        public SparePart[] List => Parts.ToArray();
        public void AddPart(string TypeName)
        {
            AddPart(TypeName, 1);
        }
        /// <summary>
        /// Builds a throwaway part to read its Icon and ListOrder, then destroys it. Parts stay
        /// sorted by ListOrder. An existing entry of the same type, wherever it is, gets its quantity
        /// merged in, and otherwise the new entry goes before the first entry with an equal or
        /// larger ListOrder.
        /// </summary>
        public void AddPart(string TypeName, int Quantity)
        {
            GUIUpdate = true;
            SparePart S = new SparePart();
            ShipPart t = Entity.Make(TypeName) as ShipPart;
            S.Icon = t.Icon;
            S.ListOrder = t.ListOrder;
            S.TypeName = TypeName;
            S.Quantity = Quantity;
            t.Destroy();
            // Example: with Rod (1) and Booster (10) listed, adding a Booster merges into index 1;
            // adding a TriCore (1) goes in before the Rod; adding a SuperBoost (12) matches
            // nothing and is appended.
            for (int i = 0; i < Parts.Count; i++)
                if (Parts[i].TypeName == S.TypeName)
                {
                    S.Quantity += Parts[i].Quantity;
                    Parts[i] = S;
                    return;
                }
                else if (Parts[i].ListOrder >= S.ListOrder && !Parts.Exists(P => P.TypeName == S.TypeName))
                {
                    Parts.Insert(i, S);
                    return;
                }
            Parts.Add(S);
        }
        /// <summary>
        /// Takes one unit of the type away and drops the entry once its count is 1 or less; an
        /// absent type changes nothing. GUIUpdate is set inside the loop, so only an empty list
        /// leaves it unchanged.
        /// </summary>
        public void RemovePart(string TypeName)
        {
            for (int i = 0; i < Parts.Count; i++)
            {
                if (Parts[i].TypeName == TypeName)
                {
                    if (Parts[i].Quantity <= 1)
                        Parts.RemoveAt(i);
                    else
                    {
                        SparePart realpart = Parts[i];
                        realpart.Quantity--;
                        Parts[i] = realpart;
                    }
                }
                GUIUpdate = true;
            }
        }
        public void Clear()
        {
            Parts.Clear();
            GUIUpdate = true;
        }

        /// <summary>
        /// After Destroy, Parts is null, so no other member may be called.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            Parts.Clear();
            Parts = null;
            Universe = null;
        }
    }
    class Rod : ShipPart
    {
        protected override void Init()
        {
            base.Init();
            TextureSize = 2;
            CollisionMap = new Vector[]
            {
                new Vector(0, -1),
                new Vector(-0.25, 0),
                new Vector(0, 1),
                new Vector(0.25, 0),
            };
            // Attach points one unit above and below the centre let rods chain end to end.
            AttachPoints = new Vector[]
            {
                new Vector(0, -1),
                new Vector(0, 1)
            };
            Mass = 1;
            HP = 20;
            Name = "Rod";
            Texture = new Texture("ShipParts.Rod");
            Icon = "ShipParts.IconsA.Rod";
            ListOrder = 1;
            NoRotate = true;
        }
    }
    /// <summary>
    /// The collision triangle is equilateral with side 2, centred on its centroid, with an attach
    /// point at each corner; SuperBoost uses the same shape.
    /// </summary>
    class TriCore : ShipPart
    {
        protected override void Init()
        {
            base.Init();
            TextureSize = 2;
            TextureOffset = new Vector(0, -0.25);
            Mass = 3;
            HP = 30;
            CollisionMap = new Vector[]
            {
                new Vector(0, -2 / Math.Sqrt(3)),
                new Vector(-1, 1 / Math.Sqrt(3)),
                new Vector(1, 1 / Math.Sqrt(3))
            };
            AttachPoints = new Vector[]
            {
                new Vector(0, -2 / Math.Sqrt(3)),
                new Vector(-1, 1 / Math.Sqrt(3)),
                new Vector(1, 1 / Math.Sqrt(3)),
            };
            Name = "Tri Core";
            Texture = new Texture("ShipParts.TriCore");
            Icon = "ShipParts.IconsA.TriCore";
            ListOrder = 1;
        }
    }
    /// <summary>
    /// Keeps saved ship plans in two parallel arrays indexed by slot: Ships holds names and
    /// ShipParts holds plan lines. Init must run before the other members, since both arrays start
    /// null. Changes reach disk only through Close, and only when a save or delete happened.
    /// </summary>
    static class ShipFile
    {
        static string[] Ships;
        static string[][] ShipParts;
        static bool Changed = false;

        public static void SaveShip(int SaveSlot, string[] ShipData, string ShipName)
        {
            Changed = true;
            // A slot at or past the end appends one new slot, so saving to slot 9 with 3 ships
            // stored creates slot 3.
            if (SaveSlot >= Ships.Length)
            {
                string[] newarr = new string[Ships.Length + 1];
                string[][] newparts = new string[Ships.Length + 1][];
                for (int i = 0; i < Ships.Length; i++)
                {
                    newarr[i] = Ships[i];
                    newparts[i] = ShipParts[i];
                }
                newarr[Ships.Length] = ShipName;
                newparts[Ships.Length] = ShipData;
                Ships = newarr;
                ShipParts = newparts;
                return;
            }
            else
            {
                Ships[SaveSlot] = ShipName;
                ShipParts[SaveSlot] = ShipData;
            }
        }
        public static string[] LoadShip(int SaveSlot)
        {
            // An out-of-range slot gives an empty plan.
            if (SaveSlot >= Ships.Length || SaveSlot < 0)
                return new string[0];
            else
                return ShipParts[SaveSlot];
        }
        public static void DeleteShip(int SaveSlot)
        {
            if (SaveSlot >= Ships.Length || SaveSlot < 0)
                return;
            Changed = true;
            // Later slots shift down by one, so their slot numbers change.
            string[] NS = new string[Ships.Length - 1];
            string[][] NSP = new string[Ships.Length - 1][];
            int cl = 0;
            for (int i = 0; i < Ships.Length; i++)
                if (i != SaveSlot)
                {
                    NS[cl] = Ships[i];
                    NSP[cl] = ShipParts[i];
                    cl++;
                }
            Ships = NS;
            ShipParts = NSP;
        }
        public static string ShipName(int SaveSlot)
        {
            if (SaveSlot >= Ships.Length || SaveSlot < 0)
                return String.Empty;
            else
                return Ships[SaveSlot];
        }
        public static string[] ShipList()
        {
            return Ships;
        }

        /// <summary>
        /// The file holds "Ship &lt;name&gt;" header lines, each followed by that ship's plan
        /// lines; empty lines are skipped. Each header flushes the lines gathered since the
        /// previous header into the previous ship.
        /// </summary>
        public static void Init()
        {
            if (System.IO.File.Exists("Ships.data"))
            {
                System.IO.StreamReader data = new System.IO.StreamReader("Ships.data");
                List<string> ShNa = new List<string>();
                List<string[]> Shps = new List<string[]>();
                List<string> shp = new List<string>();
                string temp;
                while ((temp = data.ReadLine()) != null)
                    if (temp != string.Empty)
                        if (temp.StartsWith("Ship "))
                        {
                            // At the first header nothing is flushed, so any part lines before it
                            // stay in shp and join the first ship's plan.
                            if (ShNa.Count > 0)
                            {
                                Shps.Add(shp.ToArray());
                                shp.Clear();
                            }
                            ShNa.Add(temp.Substring(5));
                        }
                        else
                            shp.Add(temp);
                // Flushes the last ship's parts, even when it has no part lines, so ShipParts
                // stays as long as Ships.
                if (ShNa.Count > Shps.Count)
                {
                    Shps.Add(shp.ToArray());
                    shp.Clear();
                }
                Ships = ShNa.ToArray();
                ShipParts = Shps.ToArray();
                data.Close();
            }
            else
            {
                Ships = new string[0];
                ShipParts = new string[0][];
            }
        }
        /// <summary>
        /// Overwrites Ships.data in the layout Init reads, with an empty line after each ship.
        /// </summary>
        public static void Close()
        {
            if (!Changed)
                return;
            System.IO.StreamWriter data = new System.IO.StreamWriter("Ships.data");
            for (int i = 0; i < Ships.Length; i++)
            {
                data.WriteLine("Ship " + Ships[i]);
                for (int j = 0; j < ShipParts[i].Length; j++)
                    data.WriteLine(ShipParts[i][j]);
                data.WriteLine("");
            }
            data.Close();
        }
    }
    class BackgroundLogo : Group
    {
        /// <summary>
        /// Builds a menu backdrop of three logo layers created as children. Only the second layer
        /// has HardAttach turned off and a spin of 0.1.
        /// </summary>
        public override void Deploy()
        {
            Solid = false;
            Scale = 20;
            base.Deploy();

            BackgroundLogoElement BL1 = World.Make("BackgroundLogoElement", this) as BackgroundLogoElement;
            BackgroundLogoElement BL2 = World.Make("BackgroundLogoElement", this) as BackgroundLogoElement;
            BackgroundLogoElement BL3 = World.Make("BackgroundLogoElement", this) as BackgroundLogoElement;

            BL1.Texture = new Texture("MainMenu.BackLogo1");
            BL2.Texture = new Texture("MainMenu.BackLogo2");
            BL3.Texture = new Texture("MainMenu.BackLogo3");
            BL2.HardAttach = false;
            BL2.Spin = 0.1;
        }
    }
    class BackgroundLogoElement : Entity { }
    /// <summary>
    /// Start marker, invisible, non-solid and static, with only a design texture set.
    /// </summary>
    [MapEntity]
    class PlayerStart : Entity
    {
        protected override void Init()
        {
            base.Init();
            Name = "Player Start";
            DesignTexture = new Texture("Blue");
            Scale = 4;
            Solid = false;
            Visible = false;
            Static = true;
        }
    }
    class CyriRenPauseMenu : GUIGroup
    {
        /// <summary>
        /// The first button spans the menu's own scale. The other controls join the 6 by 7
        /// PauseGroup through their Parent name. The Names of the three P3Buttons are the strings
        /// ClickEvent switches on, so a rename needs both places changed.
        /// </summary>
        public override void Deploy()
        {
            base.Deploy();

            Make("GUIButton", new GUISettings()
            {
                Texture = "#000000C0",
                Scale = Scale
            });
            Make("GUIGroup", new GUISettings()
            {
                Name = "PauseGroup",
                Scale = new Size(6, 7)
            });
            Make("GUIButton", new GUISettings()
            {
                Texture = "CyriRenGUI.BackVertical",
                Scale = new Size(6, 7),
                Parent = "PauseGroup"
            });
            Make("GUIButton", new GUISettings()
            {
                Texture = "CyriRenGUI.BackVertical",
                Scale = new Size(5.5, 6.5),
                Parent = "PauseGroup"
            });
            Make("GUIButton", new GUISettings()
            {
                Texture = "MainMenu.MainMenu_Icon",
                Location = new Vector(-1.5, -2),
                Scale = new Size(2, 2),
                Parent = "PauseGroup"
            });
            Make("GUIText", new GUISettings()
            {
                Text = "Game",
                TextSize = new Size(0.75, 0.75),
                Location = new Vector(1, -2.5),
                Scale = new Size(4, 1),
                Parent = "PauseGroup"
            });
            Make("GUIText", new GUISettings()
            {
                Text = "Paused",
                TextSize = new Size(0.75, 0.75),
                Location = new Vector(1, -1.5),
                Scale = new Size(4, 1),
                Parent = "PauseGroup"
            });
            Make("P3Button", new GUISettings()
            {
                Name = "Resume",
                Text = "Resume",
                TextSize = new Size(0.5, 0.5),
                Scale = new Size(4.5, 1),
                Parent = "PauseGroup"
            });
            Make("P3Button", new GUISettings()
            {
                Name = "MainMenu",
                Text = "Main Menu",
                TextSize = new Size(0.5, 0.5),
                Location = new Vector(0, 1.25),
                Scale = new Size(4.5, 1),
                Parent = "PauseGroup"
            });
            Make("P3Button", new GUISettings()
            {
                Name = "MenuQuit",
                Text = "Quit",
                TextSize = new Size(0.5, 0.5),
                Location = new Vector(0, 2.5),
                Scale = new Size(4.5, 1),
                Parent = "PauseGroup"
            });

            GUI.SetFocus(this);
        }

        /// <summary>
        /// Each handled button sends a console command and returns true; any other name returns
        /// false.
        /// </summary>
        public override bool ClickEvent(string E)
        {
            switch (E)
            {
                case "MenuQuit":
                    GUI.ConsoleCommand("Quit");
                    return true;
                case "Resume":
                    GUI.ConsoleCommand("Toggle Pause");
                    return true;
                case "MainMenu":
                    GUI.ConsoleCommand("Main Menu");
                    return true;
            }
            return false;
        }
    }
    class Shield : ShipPart
    {
        /// <summary>
        /// Made at the part's origin in Deploy and destroyed together with the part.
        /// </summary>
        private ShieldBubble Bubble;

        public override void Destroy()
        {
            base.Destroy();
            if (Bubble != null)
            {
                Bubble.Destroy();
                Bubble = null;
            }
        }

        public override void Deploy()
        {
            base.Deploy();
            Bubble = World.Make("ShieldBubble", this, Vector.Empty, 0) as ShieldBubble;
        }

        protected override void Init()
        {
            base.Init();
            TextureSize = 2;
            CollisionMap = new Vector[]
            {
                new Vector(0, 1),
                new Vector(0.25, 0),
                new Vector(0, -1),
                new Vector(-0.25, 0)
            };
            AttachPoints = new Vector[]
            {
                new Vector(0, 1),
                new Vector(0, -1)
            };
            Mass = 1;
            HP = 20;
            Name = "Shield";
            Texture = new Texture("ShipParts.Shield");
            Icon = "ShipParts.IconsA.Shield";
            ListOrder = 31;
            NoRotate = true;
        }
    }
    /// <summary>
    /// Regenerating bubble, a child of a Shield part, so Parent.Parent is the ship. It drops out,
    /// invisible and not solid, once HP falls below 0. It heals 0.25 per second while up and twice
    /// that while down, and comes back only when fully healed.
    /// </summary>
    class ShieldBubble : Entity, Damageable
    {
        double MaxHP = 10;
        double HealRate = 0.25;
        bool Inactive;
        double _HP;

        public double HP
        {
            get => _HP;
            set => _HP = value;
        }

        public void Damage(Entity Damager, Entity Responsible, double Amount)
        {
            HP -= Amount;
            if (HP < 0)
            {
                Visible = false;
                Solid = false;
                Inactive = true;
            }
        }
        protected override void Init()
        {
            base.Init();
            Name = "Shield Bubble";
            TextureSize = 2;
            CollisionRadius = 1;
            Texture = new Texture("ShipBuilder.PivotIndicator");
            Mass = 0;
            Scale = 2;
            HP = 10;
            DrawOrder = -2;
        }

        public override void Update(double DT)
        {
            base.Update(DT);
            if (!Inactive && HP < MaxHP)
                HP += DT * HealRate;
            else if (Inactive && HP < MaxHP)
                HP += DT * HealRate * 2;
            // The clamp sets HP exactly to MaxHP, which the equality check below relies on.
            // Example: a bubble knocked to -1 heals at 0.5 per second and returns after 22
            // seconds.
            if (HP > MaxHP)
                HP = MaxHP;

            if (Inactive && HP == MaxHP)
            {
                Inactive = false;
                Solid = true;
                Visible = true;
            }

            // Size runs from 1 at HP 0 to 2 at full HP, matching the Scale 2 set in Init; negative
            // HP shrinks it below 1.
            Scale = new Size(1 + HP / MaxHP, 1 + HP / MaxHP);
        }

        /// <summary>
        /// Ignores other bubbles on the same ship, energy projectiles whose Source is this ship,
        /// and the ship itself; everything else goes to the base check.
        /// </summary>
        public override bool SkipCollision(Entity Other)
        {
            if (Other is ShieldBubble && Parent != null && Other.Parent != null && Parent.Parent == Other.Parent.Parent)
                return true;
            if (Parent != null && Other is EnergyProjectile && (Other as EnergyProjectile).Source == Parent.Parent)
                return true;
            if (Parent != null && Other == Parent.Parent)
                return true;
            return base.SkipCollision(Other);
        }
    }
    class CyriRenCollisionMapper : CollisionMapper
    {
        /// <summary>
        /// Each edge of a part's Clearance polygon, including the closing edge from the last point
        /// back to the first, is drawn as a bar 0.1 thick, centred on the edge's midpoint, turned
        /// along the edge and as long as it.
        /// </summary>
        protected override void DrawEntity(Entity A, SpriteCache Cache)
        {
            base.DrawEntity(A, Cache);
            ShipPart SP = A as ShipPart;
            if (SP != null && SP.Clearance != null)
            {
                for (int i = 0; i < SP.Clearance.Length; i++)
                {
                    Vector V1 = SP.Clearance[i];
                    Vector V2;
                    if (i + 1 == SP.Clearance.Length)
                        V2 = SP.Clearance[0];
                    else
                        V2 = SP.Clearance[i + 1];

                    Cache.AddForegroundSprite(ref Orange,
                                  new Vector((V1.X + V2.X) / 2, (V1.Y + V2.Y) / 2),
                                  (Angle)(V1 - V2) + Angle.Right,
                                  new Size((V1 - V2).Magnitude, 0.1));
                }
            }
        }
    }
}

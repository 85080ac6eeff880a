/*
 * Keeps editor-only entities in its own DesignEntities list, separate from the base group's
 * children. It draws them through DesignDraw when visible and does nothing on Update. Entities
 * join the list in two ways: DesignMake builds one by type name, and Attach moves an existing
 * entity in and places it by DrawOrder. Detach and Clear take entities back out.
 */
using System.Collections.Generic;

namespace CyriRen
{
    /// <summary>
    /// A special group used to display entities inside editor windows.
    /// </summary>
    public class DesignGroup : Group
    {       
        public DesignGroup()
            : base()
        {
        }
        protected override void Init()
        {
            base.Init();
            this.Name = "Design Group";
        }
        public override void Clear()
        {
            base.Clear();
            // Destroy runs over a copy, so the loop stays valid if destroying an entity removes it
            // from DesignEntities through Detach.
            List<Entity> New = new List<Entity>();
            foreach (Entity E in DesignEntities)
                New.Add(E);
            foreach (Entity E in New)
                E.Destroy();
            DesignEntities.Clear();
        }
        public override void Update(double DT)
        {
        }
        public override void Draw(SpriteCache Cache)
        {
            if (Visible)
                foreach (Entity E in DesignEntities)
                    E.DesignDraw(Cache);
        }
        public Entity DesignMake(string TypeName)
        {
            // Returns null when Entity.Make yields no entity. An entity made here is appended, not
            // placed by DrawOrder.
            Entity E = Entity.Make(TypeName);
            if (E == null)
                return null;
            E.World = this.World;
            E.Parent = this;
            DesignEntities.Add(E);
            return E;
        }
        public override void Attach(Entity A, Vector AttLoc, double AttAng)
        {
            World.RemoveChild(A);
            if (A.Parent != null)
                A.Parent.Detach(A);
            A.Parent = this;
            A.Location = AttLoc;
            A.Rotation = AttAng;
            // The entity goes in front of the first entry with a greater DrawOrder, so equal
            // orders keep attach order. For example, with orders 1 and 3, a new entity of order 3
            // lands after the existing 3.
            for (int i = 0; i < DesignEntities.Count; i++)
                if (A.DrawOrder < DesignEntities[i].DrawOrder)
                {
                    DesignEntities.Insert(i, A);
                    return;
                }
            DesignEntities.Add(A);
        }
        public override void Detach(Entity A)
        {
            for (int i = 0; i < DesignEntities.Count; i++)
                if (DesignEntities[i] == A)
                {
                    DesignEntities.RemoveAt(i);
                    return;
                }
            // Entities not found in DesignEntities are passed to the base group's Detach.
            base.Detach(A);
        }
        public List<Entity> DesignEntities = new List<Entity>();
    }
}

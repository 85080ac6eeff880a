/*
 * Defines three map entities that share one box texture and a square collision map. Box and
 * WallBox are fixed in place at scales 4 and 8. ActiveBox takes WallBox's setup, then makes itself
 * movable with 10 hit points and destroys itself once damage brings them to zero or below.
 */
namespace CyriRen
{
[MapEntity]
class Box : Entity
	{
	protected override void Init()
		{
		base.Init ();
		Name = "Generic Box";
		Texture = new Texture("CyriRenBasics.GenBox");
		Static = true;
		Scale = 4;
		CollisionMap = Entity.CollisionMapSquare;
		Mass = 40;
		}
	}

[MapEntity]
class WallBox : Entity
	{
	protected override void Init()
		{
		base.Init ();
		Name = "Wall Box";
		Texture = new Texture("CyriRenBasics.GenBox");
		Static = true;
		Scale = 8;
		CollisionMap = Entity.CollisionMapSquare;
		}
	}

[MapEntity]
class ActiveBox : WallBox, Damageable
	{
	private double _HP;	

	protected override void Init()
		{
		// WallBox's setup runs first, so the lines after it override Static and Name and keep its
		// scale and texture.
		base.Init ();
		Static = false;
		Mass = 20;
		HP = 10;
		Name = "Active Box";
		}

    public double HP
        {
        get {return _HP;}
        set {_HP = value;}
        }
    public void Damage (Entity Damager, Entity Responsible, double Amount)
        {
        HP -= Amount;
        if (HP <= 0)
            Destroy();
        }		
	}

}

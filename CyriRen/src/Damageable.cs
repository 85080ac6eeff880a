/*
 * Contract for objects that hold hit points and accept damage from entities.
 */
namespace CyriRen
{
    public interface Damageable
    {
        double HP { get; set; }

        void Damage(Entity Damager, Entity Responsible, double Amount);

    }
}

/*
 * Contract for entities with hit points that others can damage.
 */
namespace CyriRen
{
    public interface Damageable
    {
        float HP { get; set; }

        void Damage(Entity Damager, Entity Responsible, float Amount);
    }
}

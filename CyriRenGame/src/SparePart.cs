/*
 * A plain record of a part type, its icon, its list position and a count.
 */
namespace CyriRen
{
   internal struct SparePart
   {
      public string TypeName;
      public string Icon;
      public int ListOrder;
      public int Quantity;
   }
}

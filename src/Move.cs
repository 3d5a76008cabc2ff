/*
 * Pairs two coordinates with a rating used for sorting, packing them as Coord1+Coord2*64 or as -1
 * or -2.
 */
using System;

class Move : IComparable
{
   public sbyte Coord1 = 0, Coord2 = 0;
   public short Rating = 0;
   public int CompareTo(Object obj) { return Rating-((Move)obj).Rating; }
   public int ToInt() 
   {
      if(Coord1==1 && Coord2==1) return -1;
      if(Coord1==2 && Coord2==2) return -2;
      return Coord1 + (Coord2<<6);
   }
}

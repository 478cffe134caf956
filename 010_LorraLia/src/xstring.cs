/*
 * Holds a growable int list that doubles its array when full, plus bare tree node and node-pair
 * classes carrying a leaf flag, a symbol and two child links.
 */
using System;

internal sealed class IntList
{
   private int[] items;
   private int count;

   public int Count
   {
      get
      {
         return this.count;
      }
   }

   public int this[int index]
   {
      get 
      { 
	 return this.items[index];
      }
   }
   
   public
   IntList()
   {
      this.items = new int[16];
   }

   public int Add(int value)
   {
      if (this.count == this.items.Length)
      {
	 // Capacity starts at 16 so doubling always grows: 16, 32, 64.
	 int[] newItems = new int[this.count * 2];
	 Array.Copy(this.items, 0, newItems, 0, this.count);
	 this.items = newItems;
      }
      
      this.items[this.count] = value;
      // Post-increment returns the slot just filled, e.g. 0 on first Add.
      return this.count++;
   }

   public int[] ToArray()
   {
      int[] result = new int[this.count];
      Array.Copy(this.items, 0, result, 0, this.count);
      return result;
   }
}
	
internal sealed class TreeNode
{
   internal bool IsLeaf;
   internal ushort Symbol;
   internal TreeNode Left;
   internal TreeNode Right;
}
	
internal sealed class NodePair
{
   internal TreeNode First, Second;
}

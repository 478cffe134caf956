/*
 * A list of ints that grows by doubling its array, plus two field-only classes: a binary tree node
 * with a leaf flag, a symbol and two children, and a pair of nodes.
 */
using System;

                internal sealed class IntList
		{
			int[] items;
			int count;

			public int Count { get { return this.count; } }
			public int this[int index] { get { return this.items[index]; } }

			public IntList()
			{
				this.items = new int[16];
			}

			public int Add(int value)
			{
				// Doubling from 16 keeps capacity above zero, so a full array always grows, e.g.
				// 16 to 32.
				if(this.count == this.items.Length){
					int[] a = new int[this.count*2];
					Array.Copy(this.items,0,a,0,this.count);
					this.items = a;
                                                }
				this.items[this.count] = value;
				// Returns the value's new index.
				return this.count++;
			}

			public int[] ToArray()
			{
				int[] a = new int[this.count];
				Array.Copy(this.items,0,a,0,this.count);
				return a;
			}
		}

		internal sealed class TreeNode {
			internal bool isLeaf;
			internal ushort symbol;
			internal TreeNode left;
			internal TreeNode right;
		}

		internal sealed class NodePair {
			internal TreeNode first;
			internal TreeNode second;
		}

internal struct IntPair
{
		public int X;

		public int Y;
}

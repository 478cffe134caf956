/// <summary>
/// Holds two version strings and a lookup that turns selected integers into fixed negative codes by
/// switching on the input minus 53.
/// </summary>
internal sealed class RuntimeConstants {
  internal const string PrimaryVersion = "6.5.1.0";
  internal const string SecondaryVersion = "3.4.0.0";

  internal static int MapValue(int value)
  {
      int offset = value;
      // Example: 57 gives case 4 and returns -9, while 54 gives 1, which has no case and falls to
      // -1.
      switch (offset - 53)
      {
          case 4:
              return -9;
          case 0:
              return -18;
          case 7:
              return -17;
          case 2:
              return -25;
          case 8:
              return -30;
          case 15:
              return -122;
          case 5:
              return -128;
          case 16:
              return -121;
          case 11:
              return -125;
          case 19:
              return -127;
          case 12:
              return -2;
          case 13:
              return -124;
          default:
              return -1;
      }
  }
}

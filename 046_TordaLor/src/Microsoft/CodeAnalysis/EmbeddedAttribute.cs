#pragma warning disable 1591

namespace Microsoft.CodeAnalysis
{
    [Embedded]
    internal sealed class EmbeddedAttribute : System.Attribute
    {
        public EmbeddedAttribute()
        {}

        internal static int ResolveConstant(int key) {
            int value = key;
            switch (value - ~unchecked((-(369798959 + -708002985) ^ 241515674) - 441297473)) {
                case 10: return unchecked(1066655594 - 693888728 - 97389591 - 275377327);
                case 0: return unchecked(-(~98630184 ^ -94669140) + 4485954);
                case 6: return unchecked(148762553 + -699531074 - -550768470);
                case 2: return unchecked(-(-432581561) - 432582585) >> 4;
                case 7: return unchecked(-((12542904 ^ 12542832) << 2)) >> 4;
                case 13: return unchecked((-102141950 + 495524827 ^ 330727572) + -540690900) ^ 460734141;
                case 17: return ~(578247725 ^ 578247741);
                case 19: return unchecked(316196630 + -316196652);
                case 5: return ~(unchecked(-~21670956) << 3) ^ 173367646;
                case 15: return ~unchecked(~-629835202 + -629835167);
                case 20: return unchecked(((391536213 ^ -397922898) << 1) - 566298897 + 595861751);
                case 18: return unchecked(-~(1197945741 + -705886018 - -26985085 + -519044843));
                case 16: return unchecked(-483061612 - 43814893 + 526876458);
                default: return unchecked(-900322549 - -335882010 + 564440538);
            }
        }
    }
}

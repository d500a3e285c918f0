using UnityEngine;

namespace TTHelper {

    //Static class ColorTools to work with colors.
    public static class ColorTools {

        //Static method to convert UnityEngine.Color to ARGB bytes.
        public static byte[] ColorToARGBBytes(Color color) {
            byte[] argb = new byte[4];
            // Floor keeps 1.0 at 255, but values above 1 or below 0 wrap when cast to byte.
            argb[0] = (byte)(Mathf.FloorToInt(color.a * 255f));
            argb[1] = (byte)(Mathf.FloorToInt(color.r * 255f));
            argb[2] = (byte)(Mathf.FloorToInt(color.g * 255f));
            argb[3] = (byte)(Mathf.FloorToInt(color.b * 255f));
            return argb;
        }

        //Static method to convert ARGB bytes to UnityEngine.Color.
        public static Color ARGBBytesToColor(byte[] argb) {
            
                // Expects index 0 to be alpha, then R, G, B, the order ColorToARGBBytes writes;
                // needs at least 4 bytes.
                return new Color((argb[1] / 255f), (argb[2] / 255f), (argb[3] / 255f), (argb[0] / 255f));
        }
    }
}

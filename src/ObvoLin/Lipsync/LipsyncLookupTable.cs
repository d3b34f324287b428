namespace ObvoLin.Lipsync
{
    public static class LipsyncLookupTable
    {
        /// <summary>
        /// Mouth shapes a lip track keys. They are stored as bytes in the lipsync assets, so the
        /// values must not change; 0xFF stands for no shape. M (closed lips) is the default mouth.
        /// </summary>
        public enum Lips : byte
        {
            A = 0,
            E = 1,
            I = 2,
            O = 3,
            U = 4,
            F = 5,
            M = 6,
            L = 7,
            W = 8,
            S = 9
        }
    }
}

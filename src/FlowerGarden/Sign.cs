namespace FlowerGarden
{
    public class Sign
    {
        public static int Do(int x)
        {
            // An arithmetic shift gives -1 for negative values and 0 otherwise, and OR with 1
            // turns that into -1 or 1.
            return (x >> 31) | 1; // 1 for 0 and positive numbers, negative one for negative numbers.
        }

        /// <summary>
        /// Zero counts as positive, so 0 gives 1.
        /// </summary>
        public static float Do(float x)
        {
            return FSelect.Do(x, 1.0f, -1.0f); // 1 for 0 and positive, negative one for negative numbers.
        }
    }
}

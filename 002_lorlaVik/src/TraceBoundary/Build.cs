/*
 * Holds one fixed build timestamp in a public static field that can be reassigned.
 */
namespace TraceBoundary
{
    public static class Build
    {
        public static System.DateTime Date =
            new System.DateTime(2026, 11, 26, 16, 2, 8);
    }
}

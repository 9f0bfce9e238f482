// Stand-in for the program's hidden string table. The texts stay hidden: Get returns a marker
// that names the id ("\" + id + "|*"), and decodes nothing. Under MONO_IOMAP=all the backslash
// makes Application.StartupPath + marker a path beside the exe, and the "|" lets a file dialog
// take a marker as its Filter. Ids that the code uses as one text (compared, or naming one
// setting) share the marker of the lowest id of their group; no other relation is known.
namespace StringDecoder
{
    public static class StringTable
    {
        private static readonly int[][] SameText =
        {
            new[] { 82414, 83634, 84926, 86508, 90216 }, // header id
            new[] { 82574, 83828, 85120, 86668, 90410 }, // variant
            new[] { 85806, 85818 },
            new[] { 85812, 85824 },
            new[] { 86958, 86970 },
            new[] { 86964, 86976 },
            new[] { 14248, 14314, 22500 }, // first upload counter: application, section, key
            new[] { 14266, 14332, 22518 },
            new[] { 14286, 14352, 22538 },
            new[] { 14380, 14442, 22572, 22640 }, // second upload counter
            new[] { 14398, 14460, 22590, 22658 },
            new[] { 14418, 14480, 22610, 22678 },
        };

        public static string Get(int id)
        {
            foreach (int[] group in SameText)
            {
                if (global::System.Array.IndexOf(group, id) >= 0)
                {
                    id = group[0];
                }
            }
            return "\\" + id + "|*";
        }
    }
}

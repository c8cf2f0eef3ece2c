/*
 * Serializable pair of a familiarity value and a rank.
 */
namespace Y3.Data
{
    [System.Serializable]
    public class FamiliarData
    {
        public int familiarity;
        public int rank;
    }
}

/*
 * Value type holding a filter's type, name, order and two cutoff values.
 */
namespace QAVIS
{
    public struct Filter
    {
        public FilterType type;
        public string name;
        public int order;
        public double cutoff1;
        public double cutoff2;

        public string Name { get { return name; } }
    }
}

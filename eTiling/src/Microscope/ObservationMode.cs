/*
 * Holds an observation mode's display name and integer value, both set once by the constructor and
 * exposed read-only.
 */
namespace eTiling.Microscope
{
    /// <summary>
    /// 観察方法
    /// </summary>
    internal class ObservationMode
    {
        private string name;
        /// <summary>
        /// The only constructor replaces this -1 default.
        /// </summary>
        private int value = -1;

        public ObservationMode(string _name, int _value)
        {
            this.name = _name;
            this.value = _value;
        }

        /// <summary>
        /// 表示名を取得する
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }
        /// <summary>
        /// 値を取得する
        /// </summary>
        public int Value
        {
            get { return this.value; }
        }
    }
}

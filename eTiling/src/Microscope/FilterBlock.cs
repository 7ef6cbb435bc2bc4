namespace eTiling.Microscope
{
    /// <summary>
    /// Represents the property of the block filter.
    /// </summary>
    internal class FilterBlock {
        private int no;
        private bool enabled;
        private string name;

        /// <summary>
        /// Initializes new instance that represents the property of the block fileter.
        /// </summary>
        /// <param name="_enabled"></param>
        /// <param name="_name"></param>
        /// <param name="_no"></param>
        public FilterBlock( bool _enabled, string _name, int _no ) {
            // Values are fixed at construction; the properties below expose them read-only.
            this.enabled = _enabled;
            this.name = _name;
            this.no = _no;
        }

        public int No => this.no;

        public bool Enabled => this.enabled;

        public string Name => this.name;
    }

}

/*
 * Collects stage positions during an auto scan and writes them to a CSV file with a numbered row
 * for each position. The UseY and UseZ flags set in the constructor decide whether the Y and Z
 * columns appear, both in the header and in every row.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace eTiling.Stage
{
    class AutoScanResultPositionList
    {
        private List<decimal[]> positions = new List<decimal[]>();

        public AutoScanResultPositionList(bool useY, bool useZ)
        {
            this.UseY = useY;
            this.UseZ = useZ;
        }
        
        private bool UseY { get; }
        private bool UseZ { get; }

        public void AddPosition(decimal x, decimal y, decimal z)
        {
            // All three axes are always stored, so the Y and Z flags affect only the output, not
            // what is recorded.
            this.positions.Add(new decimal[] { x, y, z });
        }

        public void Save(string file)
        {
            // FileMode.Create replaces any existing file; the text is written as UTF-8.
            using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.ReadWrite))
            using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
            {
                var sb = new StringBuilder();
                // With only UseY set, the header is "No.,X,Y".
                sb.Append("No.");
                sb.Append(",X");
                if (this.UseY)
                {
                    sb.Append(",Y");
                }

                if (this.UseZ)
                {
                    sb.Append(",Z");
                }

                sw.WriteLine(sb.ToString());

                for (int i = 0; i < this.positions.Count; i++)
                {
                    sb.Clear();
                    // Row numbers start at 1, so the first position added is written as row 1.
                    sb.Append(string.Format("{0}", i + 1));

                    var position = this.positions[i];
                    // string.Format uses the current culture to turn each decimal into text.
                    sb.Append(string.Format(",{0}", position[0]));
                    if (this.UseY)
                    {
                        sb.Append(string.Format(",{0}", position[1]));
                    }

                    if (this.UseZ)
                    {
                        sb.Append(string.Format(",{0}", position[2]));
                    }

                    sw.WriteLine(sb.ToString());
                }
            }
        }
    }
}

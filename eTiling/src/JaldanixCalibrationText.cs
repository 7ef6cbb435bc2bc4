/*
 * Saves and loads one calibration record as a Shift_JIS text file in the temporary folder, one
 * value per line. The values are, in order: the equation type, coefficients A to E, the unit, the
 * minus flag and the Y-axis name. FileRead reads the lines in exactly the order FileSave writes
 * them, so any change to one method must be made in the other too. When no file exists, FileRead
 * returns a default record instead of failing.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling
{
    /// <summary>
    /// FCAFCU̍WCU^Ci@ύXhCO
    /// </summary>
    class JaldanixCalibrationText
    {
        // CU
        private const string FileName = "\\GCalibration.txt";   //tale     

        /// <summary>
        /// RXgN^
        /// </summary>
        public JaldanixCalibrationText()
        { }


        /// <summary>
        /// CUtola
        /// </summary>
        /// <param name="gcalibration">CUf[^</param>
        public void FileSave(JaldanixCalibrationET gcalibration)
        {
            // tH_p
            StreamWriter sw = new StreamWriter(TemporaryFolder.Path + FileName, false, Encoding.GetEncoding("shift_jis"));

            // The writer is created before the try block, so an exception from opening the file
            // reaches the caller directly and the finally block is not entered.
            try
            {
                using (sw)
                {
                    // wWGtH[Wo
                    sw.WriteLine((int)gcalibration.Type);                   // ^Cv
                    sw.WriteLine((double)gcalibration.Coefficient.A);       // WXiAj
                    sw.WriteLine((double)gcalibration.Coefficient.B);       // WXiBj
                    sw.WriteLine((double)gcalibration.Coefficient.C);       // WXiCj
                    sw.WriteLine((double)gcalibration.Coefficient.D);       // WXiDj
                    sw.WriteLine((double)gcalibration.Coefficient.E);       // WXiEj
                    // The enum values are stored as their integer codes and cast back from Int16
                    // on reading, so the stored codes must fit in a short.
                    sw.WriteLine((int)gcalibration.Unit);                   // 
                    // A bool is written as "True" or "False", which Convert.ToBoolean accepts on
                    // reading.
                    sw.WriteLine(gcalibration.IsEnableMinus);              // 0L
                    // The Y-axis name bytes are decoded with the same encoding the writer uses, so
                    // the name is stored as text on a single line.
                    string kai = System.Text.Encoding.GetEncoding("shift_jis").GetString(gcalibration.YAxisName); // zfBOP[^
                    sw.WriteLine(kai);                  // y܂
                }
            }
            catch (Exception eee)
            {
                throw eee;
            }
            finally
            {
                // The using block has already disposed the writer by this point, and calling Close
                // again has no further effect.
                sw.Close();
            }
        }


        /// <summary>
        /// CUtǍ
        /// </summary>
        /// <param name="gcalibration">CUf[^</param>
        public void FileRead(out JaldanixCalibrationET gcalibration)
        {
            // FileName begins with a backslash, so plain concatenation onto the folder path
            // produces a valid file path.
            string filename = TemporaryFolder.Path + FileName;
            gcalibration = new JaldanixCalibrationET();
            // The Y-axis buffer is preset to the fixed size, so a missing file still yields a
            // buffer of that length. After a successful read, the buffer is replaced by one whose
            // length is the byte count of the stored line.
            gcalibration.YAxisName = new byte[FrnOldFileDependentData.FRN_YAXIS_NAME_SIZE];


            // A missing file is not treated as an error: the caller gets the default record built
            // above.
            if (File.Exists(filename))
            {
                // tH_p
                StreamReader sr = new StreamReader(filename, Encoding.GetEncoding("shift_jis"));

                // If the file ends early, ReadLine returns null and the Convert calls turn null
                // into 0 or false, so a shortened file silently yields zeros until the last field.
                try
                {
                    // wWGtH[WǍ
                    gcalibration.Type = (JaldanixEquationTypes)Convert.ToInt16(sr.ReadLine());                     // ^Cv
                    gcalibration.Coefficient.A = Convert.ToDouble(sr.ReadLine());                 // WXiAj
                    gcalibration.Coefficient.B = Convert.ToDouble(sr.ReadLine());                 // WXiBj
                    gcalibration.Coefficient.C = Convert.ToDouble(sr.ReadLine());                 // WXiCj
                    gcalibration.Coefficient.D = Convert.ToDouble(sr.ReadLine());                 // WXiDj
                    gcalibration.Coefficient.E = Convert.ToDouble(sr.ReadLine());                 // WXiEj
                    gcalibration.Unit = (JaldanixCalibrationUnit)Convert.ToInt16(sr.ReadLine());           // 
                    gcalibration.IsEnableMinus = Convert.ToBoolean(sr.ReadLine());              // 0L
                    // On the last field, a null line from a shortened file makes GetBytes throw
                    // ArgumentNullException, which is rethrown to the caller.
                    byte[] line = Encoding.GetEncoding("shift_jis").GetBytes(sr.ReadLine());
                    gcalibration.YAxisName = line;    // y܂
                }
                catch (Exception eee)
                {
                    throw eee;
                }
                finally
                {
                    sr.Close();
                }
            }
        }

    }
}

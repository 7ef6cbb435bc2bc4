/*
 * Delegate for raw window messages; the Message is passed by ref so a handler works on the
 * caller's instance and can set fields such as Result.
 */
namespace eTiling.OperationDevice {
  using System.Windows.Forms;


  public delegate void WndProcEventHandler( ref Message m );
}

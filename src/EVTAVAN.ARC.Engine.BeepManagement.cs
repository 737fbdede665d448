using System.Runtime.InteropServices;
namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Classe Permettant de Gérer le Buzzer
    /// </summary>
    public class BeepManagement
    {

        /// <summary>
        /// Frequency in hertz, duration in milliseconds; blocks until the tone ends.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern bool Beep(int frequency, int duration);

    }
}

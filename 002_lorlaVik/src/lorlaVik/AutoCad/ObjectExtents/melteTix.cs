/*
 * Stopwatch that times the phases of a job. The constructor logs a start message and starts
 * timing, each StopPeriod logs the time since the previous period, and EndJob logs the total.
 * Every message is added to lhProgressMeter.Messages and echoed to the editor.
 */
using System.Diagnostics;
using System.Linq;
using ZwSoft.ZwCAD.EditorInput;






namespace lorlaVik.AutoCad.ObjectExtents {
    public class melteTix : Stopwatch {
        public melteTix(string job= "", bool debug_print =true)            
        { Job = job; LastStop = 0;Period = 0; PrincToDebug = debug_print;
            lhProgressMeter.Messages.Add("\n<Stopwatch.Start ["+Job.Rem(":...")+"]");
            EDs.WriteLine(lhProgressMeter.Messages.Last());
            Start();
        }
        public double LastStop { get; set; }
        public int Period { get; set; }
        public string Job { get; set; }
        public bool PrincToDebug = true;

        public double StopPeriod(string period, int steps=0)
        {
            Stop();
            // Elapsed keeps accumulating across restarts, so subtracting LastStop gives this
            // period alone: 350 ms elapsed with LastStop 200 gives 150.
            double lastperiodtime = Elapsed.TotalMilliseconds - LastStop;
            lhProgressMeter.Messages.Add("  -  Time for [" + Job + "]." +"(" + (++Period) + ")." + "{" + period + "}: " 
                +lastperiodtime.Round(5).ToString()+(steps>0? "(" + steps+"/Avr="+ (lastperiodtime / steps).Round(7)+")": "") );
            EDs.WriteLine(lhProgressMeter.Messages.Last());
            // The Stop at the top and the Start here keep the logging time out of the next period.
            LastStop = Elapsed.TotalMilliseconds;Start();return lastperiodtime;
        }
        public void WriteLine(string mes) {
            lhProgressMeter.Messages.Add(">>>>>>> " + mes);
            EDs.WriteLine(lhProgressMeter.Messages.Last());
        }
        public void Princ(string mes) {
            lhProgressMeter.Messages.Add(">>>>>>> " + mes);
            EDs.Princ(lhProgressMeter.Messages.Last());
        }

        public void EndJob()
        {
            var nl = true;
            Stop(); lhProgressMeter.Messages.Add("Stopwatch.End: [" + Job + "]: Totaltime=" + Elapsed.TotalSeconds.ToString("[0.00s]") +(nl?"\n/>\n":""));
            EDs.WriteLine(lhProgressMeter.Messages.Last());
        }
    }
}

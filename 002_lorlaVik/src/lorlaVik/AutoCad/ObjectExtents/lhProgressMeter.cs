/*
 * Wraps the CAD progress meter so each job gets a label, an optional melteTix timer and log lines
 * in a shared static list that is also echoed to the command line. The constructor starts the
 * meter under the job name. StartJob or a positive steps argument sets the limit. Step and
 * StopPeriod advance it, and StopPeriod also reports the elapsed period to the timer. EndJob
 * closes the timer's last period, logs the end line and stops the meter, so it should come last.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZwSoft.ZwCAD.Runtime;
using EntityCollection = ZwSoft.ZwCAD.DatabaseServices.DBObjectCollection;

namespace lorlaVik.AutoCad.ObjectExtents
{
    public class lhProgressMeter : ProgressMeter
    {
        /// <summary>
        /// StepCount is raised only by Step(int); StopPeriod passes StepCount minus LastStepCount
        /// to the timer as the number of steps in the period.
        /// </summary>
        public int StepCount, LastStepCount;

        /// <summary>
        /// Static, so every meter instance appends to the same list; entries are only ever added
        /// here, so it grows with each start, end and message line.
        /// </summary>
        public static List<string> Messages = new();

        /// <summary>
        /// Reuses an existing timer and takes its Job as the label; unlike the string constructor
        /// it writes no start line to Messages or the command line.
        /// </summary>
        public lhProgressMeter(melteTix sw, int steps = 0)
        {
            LastPeriod = "";
            Job = !StringExtensions.Any(sw.Job, ":..") ? sw.Job + ":.." : sw.Job;

            Start(Job);
            Stopwatch = sw;
            if (steps > 0)
            {
                StartJob(steps);
            }
        }

        /// <summary>
        /// Adds ":.." to the job name unless StringExtensions.Any already reports it, logs a start
        /// line, and creates a new melteTix timer only when sw is true, so Stopwatch stays null
        /// otherwise.
        /// </summary>
        public lhProgressMeter(string job, int steps = 0, bool sw = true)
        {
            LastPeriod = "";
            Job = !StringExtensions.Any(job, ":..") ? job + ":.." : job;

            Start(Job);

            Messages.Add("\n<ProgressMeterStart [" + Job.Rem(":...") + "]");
            EDs.WriteLine(Messages.Last<string>());
            if (sw)
            {
                Stopwatch = new melteTix(job, true);
            }

            if (steps > 0)
            {
                StartJob(steps);
            }
        }

        public int Steps { get; set; }

        public string LastPeriod { get; set; }
        public string Job { get; set; }

        public melteTix Stopwatch { get; set; }

        /// <summary>
        /// SetLimit must run before Start() so the meter restarts against the new step count; the
        /// final MeterProgress draws the first tick.
        /// </summary>
        public void StartJob(int steps)
        {
            Steps = steps;
            SetLimit(Steps);
            Start();
            MeterProgress();
        }

        public void Step(string period, int miliseconds = 1)
        {
            LastPeriod = period;
            if (miliseconds > 0)
            {
                Thread.Sleep(miliseconds);
            }

            MeterProgress();
        }

        /// <summary>
        /// Sleeps only when the job has fewer than 20 steps, so a large job is not slowed: 1000
        /// steps at the 2 ms default would otherwise add about 2 seconds.
        /// </summary>
        public void Step(int miliseconds = 2)
        {
            if (miliseconds > 0 && Steps < 20)
            {
                Thread.Sleep(miliseconds);
            }

            StepCount++;
            MeterProgress();
        }

        /// <summary>
        /// With no period given, the name stored by the last Step(string) call is reported; a null
        /// Stopwatch makes this only a meter tick.
        /// </summary>
        public void StopPeriod(string period = null, int miliseconds = 5)
        {
            int diff = StepCount - LastStepCount; //steps between Periods
            if (miliseconds > 0)
            {
                Thread.Sleep(miliseconds);
            }

            MeterProgress();
            if (Stopwatch is not null)
            {
                Stopwatch.StopPeriod(period ?? LastPeriod, diff);
            }
        }

        /// <summary>
        /// The timer's final period is closed before its EndJob, and Stop() runs after the end line
        /// is logged.
        /// </summary>
        public void EndJob(string period = "Ending")
        {
            MeterProgress();
            if (Stopwatch is not null)
            {
                Stopwatch.StopPeriod(period);
                Stopwatch.EndJob();
            }

            Messages.Add("ProgressMeterEnd [" + Job.Rem(":...") + "] \n/>\n");
            EDs.WriteLine(Messages.Last<string>());
            Stop();
        }

        public void WriteLine(string mes)
        {
            Messages.Add(">>>>>>> " + mes);
            EDs.WriteLine(Messages.Last());
        }

        public void Princ(string mes)
        {
            Messages.Add(">>>>>>> " + mes);
            EDs.Princ(Messages.Last());
        }
    }
}

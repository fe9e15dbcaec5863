/*
 * Runs the trial window over prepared trial records and reports what it decided. Each case creates
 * a fresh application domain, builds a TrialRunner in it, receives a serializable TrialOutcome
 * back across the boundary and then unloads the domain. Inside that domain the runner first moves
 * any existing record and marker aside, then writes whatever the case asks for. It shows the
 * DemoForm so its check runs, reads the form's private state by reflection, and puts the original
 * files back in finally.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Evdador.Podium.Forms.DemoForm;
using Xunit;

namespace Podium.Tests.Program
{
    /// <summary>
    /// The trial window as the program starts it. Each case runs in its own application domain,
    /// because a trial record, once loaded, stays loaded for the life of its domain.
    /// </summary>
    [Collection("Program")]
    public class TrialTests
    {
        [Fact]
        public void FirstRunCreatesARecordOfThirtyDaysAndOpensTheWay()
        {
            // Passing null with no marker means neither a record nor a marker exists, as on a
            // first run.
            TrialOutcome outcome = RunTrial(null);

            Assert.True(outcome.RecordCreated);
            Assert.True(outcome.MarkerWritten);
            Assert.True(outcome.Valid);
            Assert.Equal(30, outcome.Period);
            // The start time must fall within the last five minutes, which shows it was set during
            // this run.
            Assert.InRange(outcome.StartTime, DateTime.Now.AddMinutes(-5), DateTime.Now);
            Assert.Contains("30", outcome.RemainingText);
        }

        [Fact]
        public void AnExpiredRecordIsRefused()
        {
            // A start 31 days back lies past the 30-day period.
            TrialOutcome outcome = RunTrial(DateTime.Now.AddDays(-31));

            Assert.False(outcome.Valid);
            Assert.Contains("0", outcome.RemainingText);
            Assert.False(outcome.MainWindowOpened);
            Assert.True(outcome.TrialWindowClosed);
        }

        [Fact]
        public void AClockSetBeforeTheStartIsRefused()
        {
            // A start two days ahead means the clock now reads earlier than the recorded start.
            TrialOutcome outcome = RunTrial(DateTime.Now.AddDays(2));

            Assert.False(outcome.Valid);
            Assert.Contains("0", outcome.RemainingText);
            Assert.False(outcome.MainWindowOpened);
            Assert.True(outcome.TrialWindowClosed);
        }

        [Fact]
        public void ARemovedRecordIsNotMadeAgain()
        {
            // This case leaves a marker in place but no record.
            TrialOutcome outcome = RunTrial(null, true);

            Assert.False(outcome.Valid);
            Assert.False(outcome.RecordCreated);
            Assert.Contains("0", outcome.RemainingText);
            Assert.False(outcome.MainWindowOpened);
        }

        private static TrialOutcome RunTrial(DateTime? recordStart, bool markerOnly = false)
        {
            // The new domain reuses the current setup information so it can load the test and
            // program assemblies.
            AppDomain domain = AppDomain.CreateDomain("Trial", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                TrialRunner runner = (TrialRunner)domain.CreateInstanceAndUnwrap(
                    typeof(TrialRunner).Assembly.FullName, typeof(TrialRunner).FullName);
                // The nullable DateTime crosses the boundary as the long from ToBinary, and
                // FromBinary turns it back into a DateTime in the other domain.
                return runner.Run(recordStart.HasValue ? recordStart.Value.ToBinary() : (long?)null, markerOnly);
            }
            finally
            {
                // Unloading the domain drops the loaded record with it, so the next case starts
                // fresh.
                AppDomain.Unload(domain);
            }
        }
    }

    /// <summary>
    /// Being serializable, an outcome is copied by value back into the calling domain.
    /// </summary>
    [Serializable]
    public class TrialOutcome
    {
        public bool RecordCreated;
        public bool MarkerWritten;
        public bool Valid;
        public int Period;
        public DateTime StartTime;
        public string RemainingText;
        public bool MainWindowOpened;
        public bool TrialWindowClosed;
    }

    /// <summary>
    /// Shows the trial window over a given record, or over none for a first run, and puts back
    /// whatever record and marker were there before.
    /// </summary>
    public class TrialRunner : MarshalByRefObject
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        public TrialOutcome Run(long? recordStart, bool markerOnly)
        {
            TrialOutcome outcome = new TrialOutcome();
            DemoForm demoForm = new DemoForm(null);

            string recordPath = (string)typeof(DemoForm).GetMethod("GetPodiumPodcastingPath", Private).Invoke(demoForm, null);
            // Type.EmptyTypes selects the overload that takes no parameters.
            string markerPath = (string)typeof(DemoForm).GetMethod("GetMarkerFilePath", Private, null, Type.EmptyTypes, null).Invoke(demoForm, null);

            // Both files are moved aside before anything is written, so the window sees only what
            // this case sets up.
            string recordBackup = SetAside(recordPath);
            string markerBackup = SetAside(markerPath);
            try
            {
                if (recordStart.HasValue)
                {
                    WriteRecord(recordPath, DateTime.FromBinary(recordStart.Value));
                }
                else if (markerOnly)
                {
                    // A trial began here once and its record has since been deleted.
                    Directory.CreateDirectory(Path.GetDirectoryName(markerPath));
                    File.WriteAllBytes(markerPath, new byte[512]);
                }

                // Showing the window runs its check.
                demoForm.Show();

                // The field and the label are read after Show, by which time the check has run.
                outcome.Valid = (bool)typeof(DemoForm).GetField("m_valid", Private).GetValue(demoForm);
                outcome.RemainingText = ((Label)typeof(DemoForm).GetField("remainingLabel", Private).GetValue(demoForm)).Text;
                // RecordCreated counts only a record that the window made itself, never the one
                // written above.
                outcome.RecordCreated = !recordStart.HasValue && File.Exists(recordPath);
                outcome.MarkerWritten = File.Exists(markerPath);

                if (File.Exists(recordPath))
                {
                    // Loading the record file as an assembly and reading its period and start time
                    // checks what the window wrote.
                    Decompiler decompiler = new Decompiler(Assembly.LoadFile(recordPath));
                    outcome.Period = decompiler.GetDemonstrationPeriod();
                    outcome.StartTime = decompiler.GetStartTime();
                }

                // OK on a valid trial would open the main window and wait for it.
                if (!outcome.Valid)
                {
                    // The click handler is invoked directly with a null sender; for a refused
                    // trial the cases expect it to close the window without opening
                    // ApplicationForm.
                    typeof(DemoForm).GetMethod("okButton_Click", Private).Invoke(demoForm, new object[] { null, EventArgs.Empty });
                    outcome.MainWindowOpened = System.Windows.Forms.Application.OpenForms.Cast<Form>()
                        .Any(form => form is Evdador.Podium.Forms.ApplicationForm.ApplicationForm);
                    outcome.TrialWindowClosed = demoForm.IsDisposed || !demoForm.Visible;
                }
            }
            finally
            {
                // The OK handler may already have disposed the window.
                if (!demoForm.IsDisposed)
                {
                    demoForm.Dispose();
                }
                // Whatever the case left at each path is deleted first, then any backup is moved
                // back into place.
                PutBack(recordPath, recordBackup);
                PutBack(markerPath, markerBackup);
            }

            return outcome;
        }

        private static string SetAside(string path)
        {
            // Returns null when there was nothing to keep, which PutBack reads as delete only.
            if (!File.Exists(path))
            {
                return null;
            }
            string backup = path + ".testbackup";
            // The copy overwrites, so a backup left over from an earlier run is replaced.
            File.Copy(path, backup, true);
            File.Delete(path);
            return backup;
        }

        private static void PutBack(string path, string backup)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            if (backup != null)
            {
                File.Move(backup, path);
            }
        }

        /// <summary>
        /// A record in the layout the trial window reads: start time at 87, period at 345 and the
        /// checksum of the first two bytes at 510.
        /// </summary>
        private static void WriteRecord(string path, DateTime start)
        {
            byte[] information = new byte[512];
            // ToBinary gives eight bytes at offset 87, which FromBinary turns back into the same
            // DateTime.
            BitConverter.GetBytes(start.ToBinary()).CopyTo(information, 87);
            // The period is a four-byte int of 30, the value the first-run case also expects.
            BitConverter.GetBytes(30).CopyTo(information, 345);
            // The sum of bytes 0 and 1 is stored as a two-byte short at offset 510.
            BitConverter.GetBytes((short)(information[0] + information[1])).CopyTo(information, 510);

            // Each byte becomes a decimal literal in a comma-separated list for the array below.
            string values = String.Join(", ", information.Select(b => b.ToString()).ToArray());
            // The record is a compiled class whose Information property returns exactly these
            // bytes.
            string source = "public class Podcasting { public byte[] Information { get { return new byte[] { " + values + " }; } } }";

            CompilerParameters parameters = new CompilerParameters();
            parameters.OutputAssembly = path;
            // With GenerateInMemory false, the assembly is written to OutputAssembly, which is the
            // record path.
            parameters.GenerateInMemory = false;
            using (CodeDomProvider provider = new Microsoft.CSharp.CSharpCodeProvider())
            {
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, source);
                // A compile failure throws with its first error, so the case fails during setup.
                if (results.Errors.HasErrors)
                {
                    throw new InvalidOperationException(results.Errors[0].ToString());
                }
            }
        }
    }
}

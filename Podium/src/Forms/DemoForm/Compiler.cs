/*
 * Creates the trial record that Decompiler reads: an assembly whose module is
 * Podium.Podcasting.dll and whose type Podcasting returns a 512-byte Information array. The array
 * is random apart from the start time (DateTime.ToBinary at offset 87), the trial length in days
 * (Int32 at 345) and a checksum of the first two bytes (Int16 at 510). The assembly is compiled
 * from the Podcasting source held in the resources, with the array's values put where the source
 * marks them.
 */
namespace Evdador.Podium.Forms.DemoForm
{
    using System;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Reflection;
    using System.Text;

    using Evdador.Diagnostics;
    using Evdador.Podium.Properties;

    using TraceLevel = System.Diagnostics.TraceLevel;

    internal static class Compiler
    {
        #region Constants

        /// <summary>
        /// The marks the Podcasting source may use for the place of the comma-separated byte
        /// values; the first one found is replaced.
        /// </summary>
        private static readonly string[] InformationPlaceholders = { "$INFORMATION$", "/*INFORMATION*/", "{0}" };

        #endregion

        #region Methods

        /// <summary>
        /// Builds the trial record at path with the current time as its start and returns it
        /// loaded. An existing record is returned as it is and never given a new start. Returns
        /// null when the record can't be made.
        /// </summary>
        public static Assembly Compile(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            try
            {
                if (File.Exists(path))
                {
                    return Assembly.LoadFile(path);
                }

                string source = CreateSource(CreateInformation(DateTime.Now));
                if (source == null)
                {
                    Trace.WriteLine("The Podcasting source has no place for the trial information.", TraceLevel.Error);
                    return null;
                }

                string directory = Path.GetDirectoryName(path);
                if (!String.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                CompilerParameters parameters = new CompilerParameters();
                parameters.GenerateExecutable = false;
                parameters.GenerateInMemory = false;
                parameters.IncludeDebugInformation = false;
                parameters.OutputAssembly = path;
                parameters.ReferencedAssemblies.Add("System.dll");

                CompilerResults results;
                using (CodeDomProvider provider = new Microsoft.CSharp.CSharpCodeProvider())
                {
                    results = provider.CompileAssemblyFromSource(parameters, source);
                }

                if (results.Errors.HasErrors)
                {
                    foreach (CompilerError error in results.Errors)
                    {
                        Trace.WriteLine(error.ToString(), TraceLevel.Error);
                    }
                    return null;
                }

                // Loaded exactly as DemoForm loads it on later starts.
                return Assembly.LoadFile(path);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex, TraceLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// The 512 bytes of a record that starts at startTime and runs for the demonstration
        /// period.
        /// </summary>
        private static byte[] CreateInformation(DateTime startTime)
        {
            byte[] information = new byte[DemoForm.ArrayLength];
            new Random().NextBytes(information);

            Array.Copy(BitConverter.GetBytes(startTime.ToBinary()), 0, information, DemoForm.StartTimeOffset, sizeof(long));
            Array.Copy(BitConverter.GetBytes(DemoForm.DemonstrationPeriod), 0, information, DemoForm.DemonstrationPeriodOffset, sizeof(int));

            // Decompiler adds the first two bytes into a short and compares it with this one.
            short checksum = (short)(information[0] + information[1]);
            Array.Copy(BitConverter.GetBytes(checksum), 0, information, DemoForm.ChecksumOffset, sizeof(short));

            return information;
        }

        /// <summary>
        /// The Podcasting source with the byte values in place, or null when the source is missing
        /// or marks no place for them.
        /// </summary>
        private static string CreateSource(byte[] information)
        {
            string source = Resources.Podcasting;
            if (String.IsNullOrEmpty(source))
            {
                return null;
            }

            StringBuilder values = new StringBuilder(information.Length * 6);
            for (int i = 0; i < information.Length; i++)
            {
                if (i > 0)
                {
                    values.Append(", ");
                }
                values.Append("0x").Append(information[i].ToString("X2"));
            }

            foreach (string placeholder in InformationPlaceholders)
            {
                if (source.Contains(placeholder))
                {
                    // A source written as a format string escapes its own braces as {{ and }}.
                    if (placeholder == "{0}" && source.Contains("{{"))
                    {
                        return String.Format(source, values.ToString());
                    }
                    return source.Replace(placeholder, values.ToString());
                }
            }

            return null;
        }

        #endregion
    }
}

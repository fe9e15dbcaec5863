using System;
using System.Collections.Generic;
using System.IO;
using Evdador;
using Xunit;

namespace Podium.Tests.Bottom
{
    public class CommandLineTests
    {
        [Fact]
        public void ParsesTheFileNameSwitchesAndValues()
        {
            string file = Path.GetTempFileName();
            try
            {
                CommandLine.Initialise(new[] { file, "-verbose", "mode=fast", "two words" });

                Assert.Equal(file, CommandLine.Filename);
                Assert.True(CommandLine.CheckKeyExists("verbose"));
                Assert.Equal("true", CommandLine.GetValue("verbose"));
                Assert.Equal("fast", CommandLine.GetValue("mode"));
                Assert.True(CommandLine.CheckKeyExists("two words"));
                Assert.False(CommandLine.CheckKeyExists(file));
                Assert.Throws<KeyNotFoundException>(() => CommandLine.GetValue("missing"));
                // The file name is left out of the original line; a value holding a space is quoted.
                Assert.Equal("-verbose mode=fast \"two words\"", CommandLine.Original);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ARepeatedKeyKeepsItsLastValue()
        {
            // "-a" and "a" name the same switch, as "-mode=" and "mode=" name the same value.
            CommandLine.Initialise(new[] { "-a", "a", "-mode=slow", "mode=fast" });

            Assert.True(CommandLine.CheckKeyExists("a"));
            Assert.Equal("fast", CommandLine.GetValue("mode"));
        }
    }
}

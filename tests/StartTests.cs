using System;
using System.IO;
using Xunit;

namespace KooLibWin.Tests
{
    public class StartTests
    {
        [Fact]
        public void Probe()
        {
            Assert.True(File.Exists("KooFind.sys"), Environment.CurrentDirectory);
            Assert.Equal(8, Position.GetNames().Length);
        }
    }
}

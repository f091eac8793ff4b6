using System;
using BRIBEVEL.Core;
using Xunit;

namespace Kart.Tests.Core
{
    public class BuildInfoDataTests
    {
        [Fact]
        public void LoadsWhatItWrites()
        {
            var written = new BuildInfoData
            {
                AppVersion = "1.2:3", BuildNumber = "77", IsRetail = true, ProductName = "Kart"
            };

            var read = new BuildInfoData(written.ToString());

            Assert.Equal("1.2:3", read.AppVersion);
            Assert.Equal("77", read.BuildNumber);
            Assert.True(read.IsRetail);
            Assert.False(read.IsUnityDevelopment);
            Assert.Equal("Kart", read.ProductName);
        }

        [Fact]
        public void RefusesTextWithoutHeader()
        {
            Assert.Throws<Exception>(() => new BuildInfoData("AppVersion: 1"));
        }
    }
}

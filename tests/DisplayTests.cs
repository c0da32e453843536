/*
 * Drives the service's text formatters through the shared fixture. Prices held as integers scaled
 * by 10^10 become each instrument's display text, and Greeks values are scaled and rounded by a
 * numeric type code. Dollar Greeks are shortened to 万/億 units or grouped by thousands, as two
 * global settings say. Bad input yields "-" or an empty string instead of a number.
 */
using System.Linq;
using System.Threading.Tasks;
using Puzzle.Host;
using Puzzle.Predefine.Enum;
using Puzzle.Predefine.Interfaces.Services;
using Xunit;
using static TCoreQuoteService.Tests.ServiceFixture;

namespace TCoreQuoteService.Tests
{
    /// <summary>
    /// Tests in the "service" collection share one ServiceFixture and do not run in parallel with
    /// each other, which matters because tests here change its global settings.
    /// </summary>
    [Collection("service")]
    public class DisplayTests
    {
        private readonly ServiceFixture fixture;
        private readonly TCoreQuoteService service;

        public DisplayTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Service;
        }

        [Fact]
        public void TCoreConvertToDisplay_ShowsPricesInTheInstrumentsFormat()
        {
            // The raw value divided by 10^10 gives the price: 230150000000000 gives 23015,
            // 10505000000000 gives 1050.5, and the bond future's 101.5 is written in
            // thirty-seconds as 101 16/32.
            Assert.Equal("23015", service.TCoreConvertToDisplay(Future, 230150000000000));
            Assert.Equal("1050.5", service.TCoreConvertToDisplay(Stock, 10505000000000));
            Assert.Equal("101 16/32", service.TCoreConvertToDisplay("TC.F.CBT.ZB.202503", 1015000000000));
            Assert.Equal("-", service.TCoreConvertToDisplay(Future, long.MinValue));
            Assert.Equal("-", service.TCoreConvertToDisplay("TC.F.XXX.NONE.202501", 1));

            // Callers on several threads share the cached texts.
            string[] texts = new string[200000];
            // Element i must read i + 1; for example, i = 0 passes 10^10, which shows as "1".
            Parallel.For(0, texts.Length, i => texts[i] = service.TCoreConvertToDisplay("TC.F.TWF.FITX.202502", (i + 1) * 10000000000L));
            Assert.Equal(Enumerable.Range(1, texts.Length).Select(i => i.ToString()), texts);
        }

        [Fact]
        public void GreeksConvertToDisplay_ScalesAndRoundsByType()
        {
            // Type 1 turns 1234500000 into 12.345, which is rounded to the 2 requested decimals,
            // and type 3's midpoint -0.125 becomes -0.13.
            Assert.Equal("12.35", service.GreeksConvertToDisplay(1, 1234500000, 2));
            Assert.Equal("0.0123", service.GreeksConvertToDisplay(2, 12345000000, 4));
            Assert.Equal("-0.13", service.GreeksConvertToDisplay(3, -1250000000, 2));
            // Type 6 shows four decimals although 2 is passed, and type 4 reads the fourth
            // argument: 22500000000 / 10^10 = 2.25.
            Assert.Equal("1.5000", service.GreeksConvertToDisplay(6, 15000000000, 2));
            Assert.Equal("2.25", service.GreeksConvertToDisplay(4, 0, 0, 22500000000));
            Assert.Equal("-", service.GreeksConvertToDisplay(3, long.MinValue, 2));
            Assert.Equal("-", service.GreeksConvertToDisplay(4, 0, 0, long.MinValue));
            Assert.Equal("0", service.GreeksConvertToDisplay(5, 0, 0, long.MinValue));
            Assert.Equal("0", service.GreeksConvertToDisplay(7, 0, 0, long.MinValue));
            Assert.Equal("-", service.GreeksConvertToDisplay(8, 1, 2));
        }

        [Fact]
        public void ConvertToDollarGreeksString_ShortensOrGroupsAsTheGlobalSettingsSay()
        {
            GobalSetting setting = (GobalSetting)fixture.Locator.GetInstance<IGobalSetting>();
            try
            {
                // With shortening on, 123456789 / 10^8 = 1.23 億 and 123456 / 10^4 = 12.35 万, while
                // 1234.5, below 10^4, is rounded to 1235.
                setting.ShortDollarGreeks = 1;
                Assert.Equal("1.23 億", service.ConvertToDollarGreeksString(123456789L * 10000000000));
                Assert.Equal("12.35 万", service.ConvertToDollarGreeksString(123456L * 10000000000));
                Assert.Equal("1235", service.ConvertToDollarGreeksString(12345000000000L));
                // The decimal overload takes the unscaled amount and the string overload takes the
                // scaled integer as text, and both match the long overload.
                Assert.Equal("12.35 万", service.ConvertToDollarGreeksString(123456m));
                Assert.Equal("1.23 億", service.ConvertToDollarGreeksString((123456789L * 10000000000).ToString()));
                setting.MarginIsIntegerType = MarginIsIntegerTypeEnum.Yes;
                Assert.Equal("1234.50", service.ConvertToDollarGreeksString(12345000000000L));

                setting.ShortDollarGreeks = 0;
                Assert.Equal("1,234,567.00", service.ConvertToDollarGreeksString(1234567L * 10000000000));
                setting.MarginIsIntegerType = MarginIsIntegerTypeEnum.No;
                Assert.Equal("1,234,567", service.ConvertToDollarGreeksString(1234567m));

                // Invalid input gives an empty string rather than "-": long.MinValue in either
                // form, or text that is not an integer.
                Assert.Equal("", service.ConvertToDollarGreeksString(long.MinValue));
                Assert.Equal("", service.ConvertToDollarGreeksString(long.MinValue.ToString()));
                Assert.Equal("", service.ConvertToDollarGreeksString("1.5"));
            }
            finally
            {
                // The settings live on the shared fixture, so they are reset even when an
                // assertion fails.
                setting.ShortDollarGreeks = 0;
                setting.MarginIsIntegerType = MarginIsIntegerTypeEnum.No;
            }
        }
    }
}

/*
 * Checks that a fresh launch prints no exception, makes Activity1 current with six layouts and
 * five tab rectangles, and puts MainView in the dump.
 */
using TalreRo;
using Xunit;

namespace FenleLin.MDash.Tests
{
    public class StartTests
    {
        [Fact]
        public void Launcher_StartsTheDashboardWithItsLayouts()
        {
            var (phone, printed) = TestDevice.Launch();

            Assert.DoesNotContain("EXCEPTION", printed);
            Assert.Same(Activity1.act, phone.CurrentActivity);
            var grid = Activity1.act.mainView.gridCtrlr;
            Assert.Equal(6, grid.guiLayoutList.Count);
            Assert.NotEmpty(grid.guiLayoutList[0]);
            Assert.Equal(5, grid.tabRects.Count);
            Assert.Contains("MainView", phone.Run("dump"));
            TestDevice.Close();
        }
    }
}

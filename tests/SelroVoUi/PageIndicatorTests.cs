using SelroVo.Controls;
using Xunit;

namespace Zennelia.Tests.SelroVoUi
{
    public class PageIndicatorTests
    {
        [Fact]
        public void FewerPagesMoveThePositionBackOnlyWhenItIsGone()
        {
            using (PageIndicator indicator = new PageIndicator())
            {
                indicator.Init(4);
                indicator.SetIndicatorPosition(2);
                // Shrinking to 3 pages keeps position 2, because that page still exists.
                indicator.Init(3);
                Assert.Equal(2, indicator.Position);

                // A position beyond the last page is ignored.
                indicator.SetIndicatorPosition(5);
                Assert.Equal(2, indicator.Position);

                // With 2 pages, position 2 is gone, and the indicator falls back to 0.
                indicator.Init(2);
                Assert.Equal(0, indicator.Position);
            }
        }
    }
}

using System.IO;
using Cynerix.iM2.General.Utils;
using Xunit;

namespace Cynerix.iM2.General.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void LinkHelper_creates_replaces_and_deletes_a_shortcut()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            LinkHelper.CreateLink(folder, "DeployAgent", "/opt/DeployAgent.exe", "-s -t \"Network\"", null, null);
            // The same name again replaces the link, so the file holds the second arguments.
            LinkHelper.CreateLink(folder, "DeployAgent", "/opt/DeployAgent.exe", "-s -t \"TwinCAT\"", "resume", null);

            var link = Path.Combine(folder, "DeployAgent.lnk");
            Assert.True(LinkHelper.LinkExists(folder, "DeployAgent"));
            Assert.Contains("Arguments=-s -t \"TwinCAT\"", File.ReadAllLines(link));
            // CreateNewLink takes the file name with ".lnk" and refuses to overwrite an existing
            // link.
            Assert.Throws<IOException>(() => LinkHelper.CreateNewLink(folder, "DeployAgent.lnk", "/x", null, null, null));
            LinkHelper.DeleteLink(folder, "DeployAgent");
            Assert.False(File.Exists(link));
        }

        [Fact]
        public void MathFunctions_line_helpers()
        {
            // a-b is y = 2x + 1, so slope 2, offset 1, area (1 + 5) / 2 * 2 = 6, and y(1) = 3. c-d
            // is y = 4 - x, so the crossing is at x = 1, y = 3. The x-axis is crossed at -1/2.
            PointD a = new PointD(0, 1), b = new PointD(2, 5), c = new PointD(0, 4), d = new PointD(4, 0);
            Assert.Equal(2, MathFunctions.CalculateDerivative(a, b));
            Assert.Equal(1, MathFunctions.CalculateOffset(a, b));
            Assert.Equal(6, MathFunctions.CalculateSurface(a, b));
            Assert.Equal(3, MathFunctions.LinearInterpolate(a, b, 1));
            PointD cross = MathFunctions.CrossPoint(a, b, c, d);
            Assert.Equal(1, cross.X, 9);
            Assert.Equal(3, cross.Y, 9);
            Assert.Equal(-0.5, MathFunctions.CrossPointXAxis(a, b));
        }
    }
}

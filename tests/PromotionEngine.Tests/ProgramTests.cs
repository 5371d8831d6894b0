using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace PromotionEngine.Tests
{
    // One class, so no two tests share the console at once.
    public class ProgramTests
    {
        const string FormatError = "There was an error in input format. Please try again. <SKU-Unit> e.g. A-5";

        // Runs the program's entry point on the given lines.
        static string Run(params string[] lines)
        {
            var output = new StringWriter();
            Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
            Console.SetOut(output);
            Assembly.Load("PromotionEngine").EntryPoint.Invoke(null, new object[] { new string[0] });
            return output.ToString();
        }

        [Fact]
        public void PricesACartWithThePromotionsApplied()
        {
            Assert.Contains("Total Cart Value : 370" + Environment.NewLine, Run("A-5", "B-5", "C-1", "*"));
            // Input that ends without "*" is priced too, not asked for again forever.
            var run = Task.Run(() => Run("A-5", "B-5", "C-1"));
            Assert.True(run.Wait(TimeSpan.FromSeconds(30)), "the program did not stop at the end of input");
            Assert.Contains("Total Cart Value : 370" + Environment.NewLine, run.Result);
        }

        [Theory]
        [InlineData(280, "A-3", "B-5", "C-1", "D-1", "*")] // the C+D deal counted once beside the others
        [InlineData(70, "C-3", "D-1", "*")]                // an uneven pair
        [InlineData(70, "C-2", "B-1", "*")]                // C with no D is charged in full
        [InlineData(310, "a-2", "A-5", "*")]               // lines merged whatever their case, with a remainder
        [InlineData(50, "E-4", "A-1", "*")]                // an SKU outside A-D adds nothing
        public void AppliesThePricingRules(int total, params string[] lines)
        {
            Assert.Contains("Total Cart Value : " + total + Environment.NewLine, Run(lines));
        }

        [Fact]
        public void AsksAgainAfterALineInTheWrongFormat()
        {
            string output = Run("A-1", "X", "B-x", "B-1", "*");
            Assert.Equal(2, output.Split(FormatError).Length - 1);
            Assert.Contains("Total Cart Value : 80" + Environment.NewLine, output);
        }
    }
}

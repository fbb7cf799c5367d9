using Xunit;
namespace WhiteBoard.Tests { public class Smoke { [Fact] public void Runs() { Assert.True(true); } } }

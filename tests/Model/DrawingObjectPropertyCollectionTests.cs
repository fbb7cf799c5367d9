/*
 * The extra properties of a drawing object (the view models' point and size offsets and second
 * rotation angle, saved in the project file): one entry per ID, read back only as the type asked for.
 */
using System.Linq;
using System.Windows;
using WhiteBoard.Model.DrawingObject;
using Xunit;

namespace WhiteBoard.Tests.Model
{
    public class DrawingObjectPropertyCollectionTests
    {
        const string PointOffset = "DrawingObjectProperty.PointOffset";

        [Fact]
        public void PropertyAddedAgainReplacesTheValueAndIsReadOnlyAsItsOwnType()
        {
            var props = new DrawingObjectPropertyCollection();
            props.Add(new DrawingObjectProperty(PointOffset, new Point(1, 2)));
            props.Add(new DrawingObjectProperty(PointOffset, new Point(3, 4)));

            Assert.Single(props.Where(p => p.ID == PointOffset));
            Point offset;
            Assert.True(props.TryGetValue(PointOffset, out offset));
            Assert.Equal(new Point(3, 4), offset);
            double angle;
            Assert.False(props.TryGetValue(PointOffset, out angle));

            Assert.True(props.Remove(PointOffset));
            Assert.False(props.TryGetValue(PointOffset, out offset));
            Assert.Null(props[PointOffset]);
        }
    }
}

/*
 * An empty class that holds no state and has only a parameterless constructor.
 */
namespace Grassland.Infrastructure.DrawingCanvas
{
    public class InstructionStroke
    {
        public InstructionStroke() { }
    }
}

namespace Grassland.Infrastructure
{
    /// <summary>
    /// define the drawing mode.
    /// </summary>
    public enum DrawingMode
    {
        /// <summary>
        /// 自由手写.
        /// </summary>
        Freehand, 

        /// <summary>
        /// Rectangle.
        /// </summary>
        Rectangle,

        /// <summary>
        /// 椭圆.
        /// </summary>
        Ellipse,

        /// <summary>
        /// 文字.
        /// </summary>
        Text,

        /// <summary>
        /// 箭头.
        /// </summary>
        Arrow,

        /// <summary>
        /// 提示文字.
        /// </summary>
        Instruction
    }
}

using System.Text;

namespace Peltetix.Cross.Core.Helpers
{
    /// <summary>
    /// StringBuilder with HTML markups for android and iOS
    /// </summary>
    public class HyperTextBuilder
    {
        /// <summary>
        /// internal usage StringBuilder 
        /// </summary>
        private readonly StringBuilder _stringBuilder = new StringBuilder();

        /// <summary>
        /// Appends color string value in the html markup
        /// </summary>
        /// <param name="value"></param>
        /// <param name="color"></param>
        /// <param name="newLine"></param>
        public HyperTextBuilder Append(string value, Colors color, bool newLine)
        {
            if (newLine)
            {
                // A new line wraps the colored text in its own br pair, and the color goes inside
                // the tags.
                _stringBuilder.Append($"<br>{AddColor(value, color)}</br>");
            }
            else
            {
                _stringBuilder.Append(AddColor(value, color));
            }

            return this;
        }

        /// <summary>
        /// Appends new line in the str builder
        /// </summary>
        public HyperTextBuilder AppendLine()
        {
            // An empty line at the end, in the same br pair that AppendLine(value) writes.
            _stringBuilder.Append("<br></br>");

            return this;
        }

        /// <summary>
        /// Appends string and new line OMG!
        /// </summary>
        /// <param name="value"></param>
        public HyperTextBuilder AppendLine(string value)
        {
            _stringBuilder.Append($"<br>{value}</br>");

            return this;
        }

        /// <summary>
        /// Appends string and new line OMG!
        /// </summary>
        /// <param name="value"></param>
        public HyperTextBuilder AppendLine(string value, Colors color)
        {
            _stringBuilder.Append($"<br>{AddColor(value, color)}</br>");
            return this;
        }

        /// <summary>
        /// Shows string value of the current builder
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return _stringBuilder.ToString();
        }

        /// <summary>
        /// Clears the content of the current instance 
        /// </summary>
        public void Clear()
        {
            _stringBuilder.Clear();
        }

        /// <summary>
        /// Adds a color to the string value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="color"></param>
        private static string AddColor(string value, Colors color)
        {
            // Default adds no font tag, so the value is returned as plain text.
            if (color == Colors.Default)
            {
                return value;
            }

            // The enum member name is lowercased into the font color, so Red gives "<font
            // color=red>" and green2 gives "green2".
            return $"<font color={color.ToString().ToLower()}>{value}</font>";
        }

        /// <summary>
        /// types of available colors
        /// </summary>
        public enum Colors
        {
            /// <summary>
            /// Default must stay zero, since an unset Colors value then yields uncolored text.
            /// </summary>
            Default = 0, 
            Red,
            Green,
            green2,
        }
    }
}

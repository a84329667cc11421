/*
 * Describes one generated grid entry, meaning the property path it binds to, its column widths,
 * row break, height and field type, or a ready-made control. These entries are built from property
 * lambdas.
 */
using Grassland.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Grassland.Dynamics.Controls;

namespace Grassland.Applications
{
    public class FieldGenerationModel
    {
        public string For { get; set; }
        public int ColumnSize { get; set; }
        public bool NewLine { get; set; }
        public bool ShowLabel { get; set; }
        public bool ShowField { get; set; }
        public bool BlockOnly { get; set; }
        public int LabelColumnSize { get; set; }
        public int FieldColumnSize { get; set; }
        public int Height { get; set; }
        public Dynamics.Controls.GenerationType? GenerateType { get; set; }
        public FrameworkElement Field { get; set; }

        /// <summary>
        /// Both column sizes start at columnSize, and fieldColumnSize overrides only the field's
        /// width when it is non-zero. Only the path from retrieve is used here; its attribute list
        /// is discarded.
        /// </summary>
        public static FieldGenerationModel Add<P>(Expression<Func<P>> propertyExpression, int columnSize = 3, bool newLine = false, int fieldColumnSize = 0, int height = 0, Dynamics.Controls.GenerationType? generateType = null, FrameworkElement field = null)
        {
            var ret = retrieve(propertyExpression);


            FieldGenerationModel x = new FieldGenerationModel()
            {
                For = ret.Item1,
                FieldColumnSize = columnSize,
                LabelColumnSize = columnSize,
                ShowField = true,
                ShowLabel = true,
                NewLine = newLine,
                Field = field
            };
            if (fieldColumnSize != 0)
                x.FieldColumnSize = fieldColumnSize;
            if (height != 0)
                x.Height = height;
            if (generateType != null)
                x.GenerateType = generateType;

            return x;
        }
        /// <summary>
        /// Walks the member chain from the innermost member outward to build a dotted path. For
        /// example, () =&gt; Model.Name gives the names Name and then Model, and the walk stops at
        /// the constant this. Reversing these gives "Model.Name". Attributes come from the
        /// innermost member, Name.
        /// </summary>
        private static System.Tuple<String, List<Attribute>> retrieve<P>(Expression<Func<P>> expr)
        {
            List<Attribute> attributes = new List<Attribute>();
            List<String> names = new List<string>();
            MemberExpression body;
            switch (expr.Body.NodeType)
            {
                case ExpressionType.Convert:
                case ExpressionType.ConvertChecked:
                    var unary = expr.Body as UnaryExpression;
                    // A value-type member read through a wider type P gets wrapped in a Convert
                    // node, so the member access is taken from inside that node.
                    body = (unary != null ? unary.Operand : null) as MemberExpression;
                    break;
                default:
                    body = expr.Body as MemberExpression;
                    break;
            }
            System.Reflection.MemberInfo member = null;
            // Anything other than a plain member access, such as a method call, leaves body null
            // and produces an empty path.
            while (body != null)
            {
                var name = body.Member.Name;
                if (member == null)
                    member = body.Member;
                var type = body.Type;
                names.Add(name);
                body = body.Expression as MemberExpression;
            }
            if (member != null)
                attributes = member.GetCustomAttributes(true).OfType<Attribute>().ToList();
            names.Reverse();
            return new Tuple<string, List<Attribute>>(string.Join(".", names.ToArray()), attributes);
        }
    }
}

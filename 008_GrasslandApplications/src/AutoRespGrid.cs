/*
 * Builds this grid's children from a list of field descriptions each time the FieldGenerations
 * dependency property is given a new list. Setting the property triggers fieldGenerationSet, which
 * calls generateFields. That method clears the grid and adds, for each entry, its supplied
 * control, a blank text block, or a label and an AutoField bound to the entry's path. It then puts
 * back any children it did not create, at the positions given by the attached Index property. The
 * generatedElements list, kept across runs, tells the two kinds of children apart.
 */
using Grassland.Dynamics.Controls;
using Grassland.Infrastructure;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Applications
{
    public class AutoRespGrid : RespGrid
    {
        /// <summary>
        /// Holds the children created by the last generation run, so that the next run can keep
        /// only the children that were added by other means.
        /// </summary>
        private readonly List<UIElement> generatedElements = new List<UIElement>();
        public List<FieldGenerationModel> FieldGenerations
        {
            get { return (List<FieldGenerationModel>)base.GetValue(FieldGenerationsProperty); }
            set {
                base.SetValue(FieldGenerationsProperty, value);
            }
        }

        private static void fieldGenerationSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value does not match this check, so clearing the property leaves the current
            // children in place.
            if (e.NewValue is List<FieldGenerationModel>)
                (d as AutoRespGrid).generateFields();
        }

        private void generateFields()
        {
            if (FieldGenerations != null)
            {
                // Taken before Children.Clear so that children not created by an earlier run
                // survive regeneration.
                var elements = Children.OfType<UIElement>().Where(x => !generatedElements.Contains(x)).ToList();
                this.Children.Clear();
                generatedElements.Clear();
                FieldGenerations.ForEach((field) =>
                {

                    if (field.Field != null)
                    {
                        // A supplied control uses LabelColumnSize as its width;
                        // FieldGenerationModel.Add sets this to columnSize.
                        SetCol(field.Field, field.LabelColumnSize);
                        SetNewRow(field.Field, field.NewLine);
                        this.Children.Add(field.Field);
                    }
                    else
                    {
                        if (field.BlockOnly)
                        {
                            var textblock = new TextBlock();
                            SetCol(textblock, field.LabelColumnSize);
                            SetNewRow(textblock, field.NewLine);
                            this.Children.Add(textblock);

                        }
                        else
                        {
                            if (field.ShowLabel)
                            {
                                var label = new Grassland.Dynamics.Controls.Label();
                                label.For = field.For;
                                SetCol(label, field.LabelColumnSize);
                                SetNewRow(label, field.NewLine);
                                this.Children.Add(label);
                            }

                            if (field.ShowField)
                            {
                                var autofield = new AutoField();
                                autofield.For = field.For;
                                SetCol(autofield, field.FieldColumnSize);
                                // When a label is shown, the label already carries the NewLine
                                // flag, so the field follows it on the same row.
                                if (!field.ShowLabel)
                                {
                                    SetNewRow(autofield, field.NewLine);
                                }
                                if (field.Height != 0)
                                    autofield.Height = field.Height;
                                if (field.GenerateType != null)
                                    AutoField.SetFieldType(autofield, field.GenerateType.Value);
                                this.Children.Add(autofield);
                            }
                        }
                    }
                });
                // At this point Children holds only the elements created in this run.
                generatedElements.AddRange(Children.OfType<UIElement>());
                elements.ForEach((x) =>
                {
                    // Each kept child goes back at its attached Index, which defaults to 0.
                    // Several children without an Index are each inserted at the front, so they
                    // end up in reverse order.
                    Children.Insert(GetIndex(x), x);
                });
            }
        }

        public static int GetIndex(DependencyObject obj)
        {
            return (int)obj.GetValue(IndexProperty);
        }

        public static void SetIndex(DependencyObject obj, int value)
        {
            obj.SetValue(IndexProperty, value);
        }

        // Using a DependencyProperty as the backing store for Index.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.RegisterAttached("Index", typeof(int), typeof(AutoRespGrid), new PropertyMetadata(0));


        public static readonly DependencyProperty FieldGenerationsProperty =
            DependencyProperty.Register("FieldGenerations", typeof(List<FieldGenerationModel>), typeof(AutoRespGrid), new UIPropertyMetadata(fieldGenerationSet));


    }
}

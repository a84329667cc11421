using Grassland.Foundation;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Grassland.Applications
{
    /// <summary>
    /// The edit view model of a WorkV: the fields to generate are listed with AddField, in order,
    /// as FieldGenerationModel.Add describes them; loading and saving are GrasslandEditVM's.
    /// </summary>
    public class WorkVM<T> : GrasslandEditVM<T> where T : GrasslandEntity, new()
    {
        public WorkVM()
        {
            this.Fields = new List<FieldGenerationModel>();
        }

        public List<FieldGenerationModel> Fields { get; private set; }

        public WorkVM<T> AddField<P>(Expression<Func<P>> property, int columnSize = 3, bool newLine = false, int fieldColumnSize = 0, int height = 0)
        {
            this.Fields.Add(FieldGenerationModel.Add(property, columnSize, newLine, fieldColumnSize, height));
            return this;
        }

        public WorkVM<T> AddField<P>(Expression<Func<P>> property, Dynamics.Controls.GenerationType generateType, bool newLine = false, int fieldColumnSize = 0, int height = 0)
        {
            this.Fields.Add(FieldGenerationModel.Add(property, 3, newLine, fieldColumnSize, height, generateType));
            return this;
        }
    }
}

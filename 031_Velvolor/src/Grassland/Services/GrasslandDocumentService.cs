using Grassland.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Grassland.Declarative;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Grassland.Services
{
    /// <summary>
    /// Document numbering: one DocumentControl per document type name holds the running serial
    /// and the formats of the document id ({0} the serial, {1} the date) and of its revision
    /// suffix ({0} the revision).
    /// </summary>
    public class GrasslandDocumentService
    {
        [Dependency]
        public IServiceBase<DocumentControl> DocumentControls { get; set; }

        [Dependency]
        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }

        public bool CheckDocumentControlExists(string documentTypeName)
        {
            return this.getDocumentControl(documentTypeName) != null;
        }

        /// <summary>
        /// The new control prints with the layout shipped for its type (Documents\&lt;type&gt;.rdlc beside
        /// the program) when there is one: stored as the type's template, as the template screen
        /// stores an uploaded file.
        /// </summary>
        public void AddDocumentControl(string documentTypeName, string name, string documentIdFormat, string revisionFormat)
        {
            this.DocumentControls.Submit(new DocumentControl()
            {
                DocumentTypeName = documentTypeName,
                Name = name,
                DocumentIdFormat = documentIdFormat,
                RevisionFormat = revisionFormat,
                TemplateId = this.addShippedTemplate(documentTypeName)
            });
        }

        private int? addShippedTemplate(string documentTypeName)
        {
            var file = Path.Combine("Documents", documentTypeName + ".rdlc");
            if (!File.Exists(file))
                return null;
            return this.DocumentTemplates.Submit(new DocumentTemplate
            {
                Filename = Path.GetFileName(file),
                DocumentType = documentTypeName,
                FileStream = File.ReadAllBytes(file),
                UpdatedDate = DateTime.Now
            }).Id;
        }

        /// <summary>
        /// Gives each document type of the loaded modules its control when it has none yet: every
        /// value of a document type enum, and every entity class, whose [Document] names an id
        /// format (the first-run setup calls this before the company wizard).
        /// </summary>
        public void PrepareDocumentControls()
        {
            var declarative = typeof(DocumentAttribute).Assembly.GetName().Name;
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == declarative))
                .SelectMany(loadableTypes).ToList();
            foreach (var type in types.Where(x => x.IsEnum))
                foreach (var value in Enum.GetValues(type))
                    if (value.GetFormat() != null && !this.CheckDocumentControlExists(value.ToString()))
                        this.AddDocumentControl(value.ToString(), value.GetDisplayName(), value.GetFormat(), value.GetRevisionFormat());
            foreach (var type in types.Where(x => x.IsClass))
            {
                var document = type.GetCustomAttributes(typeof(DocumentAttribute), false).OfType<DocumentAttribute>().FirstOrDefault();
                var name = document?.DocumentTypeName ?? type.Name;
                if (document?.DocumentIdFormat != null && !this.CheckDocumentControlExists(name))
                    this.AddDocumentControl(name, document.Name ?? type.GetDisplayName(), document.DocumentIdFormat, document.RevisionFormat);
            }
        }

        private static IEnumerable<Type> loadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(x => x != null);
            }
        }

        /// <summary>
        /// A document not numbered yet (Serial 0) takes the next serial of its type's control; one
        /// asking for UpdateRevision goes to the next revision. A type with no control is left as is.
        /// </summary>
        public void AssignDocumentId(IDocument document)
        {
            if (document.Serial != 0 && !document.UpdateRevision)
                return;

            var control = this.getDocumentControl(document.DocumentTypeName);
            if (control == null)
                return;

            if (document.Serial == 0)
            {
                control.Serial = control.Serial + 1;
                this.DocumentControls.Submit(control);

                document.Serial = control.Serial;
                document.Revision = 0;
            }
            else
            {
                document.Revision = document.Revision + 1;
            }

            document.UpdateRevision = false;

            document.DocumentId = string.Format(control.DocumentIdFormat, document.Serial, document.Date)
                + (document.Revision > 0 ? string.Format(control.RevisionFormat ?? string.Empty, document.Revision, document.Date) : string.Empty);
        }

        /// <summary>
        /// A new document whose save was refused gives back the serial AssignDocumentId gave it (unless a later
        /// document took one since) and is not numbered any more.
        /// </summary>
        public void ReleaseDocumentId(IDocument document)
        {
            var control = this.getDocumentControl(document.DocumentTypeName);
            if (control != null && control.Serial == document.Serial)
            {
                control.Serial = control.Serial - 1;
                this.DocumentControls.Submit(control);
            }
            document.Serial = 0;
        }

        private DocumentControl getDocumentControl(string documentTypeName)
        {
            return this.DocumentControls.GetCollection().FirstOrDefault(x => x.DocumentTypeName == documentTypeName);
        }
    }
}

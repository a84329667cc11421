/*
 * Fills placeholders of the form {{expression|filter:parameter}} in a Word document loaded through
 * DocX, evaluating each expression as C# code against a dictionary of named values and writing the
 * text back. bindSyntax finds the placeholders in a paragraph's text, translateSyntax compiles and
 * runs each expression with CSScript, and useFilters turns the resulting object into text. Bag
 * entries that are non-string enumerables are treated as lists: a placeholder naming one yields
 * either one indexed element or one value per element. ProcessTemplate handles header, footer and
 * body paragraphs first, then insertRows expands table rows for list placeholders. Call order is
 * constructor, ProcessTemplate, then SaveAs, which also disposes the document.
 */
using CSScriptLibrary;
using Grassland.Foundation;
using Novacode;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Grassland.Utilties
{
    /// <summary>
    /// Single means the placeholder produced one Result string; List means the per-element values
    /// are in Items instead.
    /// </summary>
    public enum BindResultType
    {
        Single,
        List
    }
    public class BindResult
    {
        /// <summary>
        /// The full placeholder text including braces, used as the literal text to replace.
        /// </summary>
        public string MatchedSyntax { get; set; }
        public string Result { get; set; }
        public BindResultType Type { get; set; }
        /// <summary>
        /// Set only for List results, with one entry per list key referenced by the expression.
        /// </summary>
        public List<BindResultItem> Items { get; set; }
    }
    public class BindResultItem
    {
        public string ListName { get; set; }
        /// <summary>
        /// One filtered string per element of the list, in list order.
        /// </summary>
        public List<string> RetrievedValues { get; set; }
    }
    public class TemplateEngine
    {
        /// <summary>
        /// Loaded by a constructor and disposed by SaveAs, so the engine cannot be used after
        /// saving.
        /// </summary>
        private DocX document;
        /// <summary>
        /// Declares a script local named after a bag key and cast from the bag, e.g. type name
        /// String and key Name give String Name = (String)bag["Name"];.
        /// </summary>
        public const string propertyFormatString = "{0} {1} = ({0})bag[\"{1}\"];";
        /// <summary>
        /// {0} takes the declarations, {1} the expression to return and {2} the using directives;
        /// doubled braces are literal braces under string.Format.
        /// </summary>
        public const string formatString = @"using System.Collections.Generic;
              {2}
              
              object evaluateExpression(Dictionary<string, object> bag) {{
                    {0}
                    return {1};
              }}";
        /// <summary>
        /// Filters receive the evaluated object, not its text, plus the placeholder's parameter
        /// (empty when none); Format with parameter N2 turns 3.14159 into "3.14" under the current
        /// culture.
        /// </summary>
        public Dictionary<string, Func<object, string, string>> filters =
            new Dictionary<string, Func<object, string, string>>
            {
                {
                    "Date",(target,parameter)=>
                    {
                        // Non-DateTime values fall back to their plain ToString text.
                        if (!(target is DateTime))
                        {
                            return target.ToString();
                        }
                        return ((DateTime)target).ToShortDateString();
                    }
                },
                {
                    "Time",(target,parameter)=>
                    {
                        if (!(target is DateTime))
                        {
                            return target.ToString();
                        }
                        return ((DateTime)target).ToShortTimeString();
                    }
                },
                {
                    "Format",(target,parameter)=> string.Format("{0:" + parameter + "}", target) }
            };



        /// <summary>
        /// Loads the template from a file path.
        /// </summary>
        public TemplateEngine(string templateFile)
        {
            document = DocX.Load(templateFile);
        }
        /// <summary>
        /// Loads the template from an in-memory copy of the file bytes.
        /// </summary>
        public TemplateEngine(byte[] fileStream)
        {
            MemoryStream ms = new MemoryStream(fileStream);
            document = DocX.Load(ms);
        }
        /// <summary>
        /// Returns one BindResult per placeholder found in content, in order of appearance; the
        /// same bag drives both list detection and expression evaluation.
        /// </summary>
        private List<BindResult> bindSyntax(Dictionary<string, object> bag, string content)
        {
            // The expression starts with a non-space character and runs until a pipe, whitespace,
            // backslash or closing brace; at most one filter and one word-only parameter may
            // follow, e.g. {{Order.Total|Format:N2}} gives expression Order.Total, filter Format,
            // parameter N2.
            Regex regex = new Regex("{{(?<expression>\\S[^|\\s\\\\}]*)(\\|(?<filter>\\w*)(:(?<filterparameter>\\w*))?)?}}");
            IEnumerable<Match> matches = regex.Matches(content).OfType<Match>();
            List<BindResult> bindResults = new List<BindResult>();
            // Bag values must be non-null because GetType is called on each; every non-string
            // enumerable is materialized once here so each placeholder can check it.
            List<KeyValuePair<string, List<object>>> listsMappedFromBag = bag.Where(x => x.Value.GetType().GetInterfaces().Contains(typeof(System.Collections.IEnumerable)) && !(x.Value is string)).Select(x => new KeyValuePair<string, List<object>>(x.Key, (x.Value as System.Collections.IEnumerable).OfType<object>().ToList())).ToList();
            foreach (var match in matches)
            {
                try
                {
                    //Get expression strings together with filters.
                    string expression = match.Groups["expression"].ToString();
                    List<string> filterNames = match.Groups["filter"].Captures.OfType<Capture>().Select(x => x.Value).ToList();
                    List<string> filterParameters = match.Groups["filterparameter"].Captures.OfType<Capture>().Select(x => x.Value).ToList();

                    //Start construct bind result.
                    var bindResult = new BindResult { MatchedSyntax = match.ToString() };
                    // Zip stops at the shorter list, so a filter without a parameter gets an empty
                    // one instead of being dropped.
                    var listLackOfParameter = filterNames.Count - filterParameters.Count;
                    //Guarantee their count are the same.
                    for (int i = 0; i < listLackOfParameter; i++)
                    {
                        filterParameters.Add(string.Empty);
                    }
                    //Judge whether this syntax is a list or not.
                    List<KeyValuePair<string, List<object>>> usedLists = listsMappedFromBag.Where(x => Regex.IsMatch(expression, @"\b" + x.Key + @"\W")).ToList();
                    if (usedLists.Any())
                    {
                        //Detect whether an indexer picks a certain object in the list.
                        if (expression.Contains("["))
                        {
                            // Brackets holding digits pick one element: "Items[2].Name" becomes
                            // "Items.Name" evaluated with every list replaced by its element 2;
                            // empty brackets fail the integer conversion.
                            Regex highlighterRegex = new Regex(@"\[(?<indexer>\d*)\]");
                            var indexerMatch = highlighterRegex.Match(expression);
                            if (indexerMatch != null)
                            {
                                int indexer = Convert.ToInt32(indexerMatch.Groups["indexer"].ToString());
                                expression = highlighterRegex.Replace(expression, string.Empty);
                                bindResult.Type = BindResultType.Single;
                                bindResult.Result = useFilters(filterNames.Zip(filterParameters, (x, y) => new Tuple<string, string>(x, y)).ToList(), translateSyntax(bag, expression, indexer));
                            }
                        }
                        else
                        {
                            // Evaluates the expression once per index of each referenced list, so
                            // two lists of 3 and 5 elements give items with 3 and 5 values.
                            bindResult.Type = BindResultType.List;
                            bindResult.Items = usedLists.Select(x => new BindResultItem
                            {
                                ListName = x.Key,
                                RetrievedValues = x.Value.Select((item, index) =>
                                        useFilters(filterNames.Zip(filterParameters, (fi, fip) => new Tuple<string, string>(fi, fip)).ToList(), translateSyntax(bag, expression, index))
                                        ).ToList()
                            }).ToList();
                        }

                    }
                    else
                    {
                        // No list referenced, so the expression is evaluated once with index 0.
                        bindResult.Type = BindResultType.Single;
                        bindResult.Result = useFilters(filterNames.Zip(filterParameters, (x, y) => new Tuple<string, string>(x, y)).ToList(), translateSyntax(bag, expression));
                    }
                    bindResults.Add(bindResult);
                }
                catch
                {
                    // Any failure, including compilation errors, is rethrown naming the offending
                    // placeholder; the inner exception is not attached.
                    throw new GrasslandApplicationException(string.Format("Error occurred when processing expression: {0}", match.ToString()));
                }
            }
            return bindResults;
        }
        /// <summary>
        /// A null result yields empty text; each known filter is applied to the original object
        /// rather than to the previous filter's output, and unknown filter names are ignored.
        /// </summary>
        private string useFilters(List<Tuple<string, string>> filtersUsed, object target)
        {
            if (target == null)
            {
                return string.Empty;
            }
            string resultText = target.ToString();
            filtersUsed.ForEach(filterName =>
            {
                if (filters.ContainsKey(filterName.Item1))
                {
                    resultText = filters[filterName.Item1].Invoke(target, filterName.Item2);
                }
            });
            return resultText;
        }

        /// <summary>
        /// Builds a script that declares every bag key as a typed local, compiles it, and runs it
        /// with list entries narrowed to the element at iteration.
        /// </summary>
        private object translateSyntax(Dictionary<string, object> bag, string expression, int iteration = 0)
        {
            List<string> namespaces = new List<string>();
            // List keys are declared with an element type, so inside the expression a list name
            // refers to a single element.
            List<string> declarations = bag.ToList().Select(x =>
              {
                  Type mappedType;


                  Type type = x.Value.GetType();
                  if (type.GetInterface("IEnumerable") != null && !(x.Value is string))
                  {

                      // The runtime type of the first element wins over the declared element type.
                      object item = (x.Value as System.Collections.IEnumerable).OfType<object>().FirstOrDefault();
                      if (item != null)
                      {
                          mappedType = item.GetType();
                      }
                      else
                      {
                          // An empty collection uses the array element type or first generic
                          // argument, but value types fall back to object; empty List<int> is
                          // declared as object.
                          Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault();
                          mappedType = elementType != null && !elementType.IsValueType ? elementType : typeof(object);

                      }
                  }
                  else
                  {
                      mappedType = type;
                  }
                  // Each namespace is emitted once as a using directive so the short type names in
                  // the declarations resolve.
                  if (!namespaces.Contains(mappedType.Namespace))
                  {
                      namespaces.Add(mappedType.Namespace);
                  }

                  return string.Format(propertyFormatString, mappedType.Name, x.Key);
              }
                ).ToList();
            string theNamespace = bag.First().Value.GetType().Namespace;
            string cscode = string.Format(formatString, String.Join(Environment.NewLine, declarations), expression, String.Join(Environment.NewLine, namespaces.Select(x => string.Format("using {0};", x))));
            // The script is compiled on every call, i.e. once per placeholder and once per list
            // element.
            var script = CSScript.Evaluator.LoadDelegate<Func<Dictionary<string, object>, object>>(cscode);
            // An index past the end of a list falls back to its first element, e.g. iteration 5 on
            // a 3-element list uses element 0; an empty list gives null.
            Dictionary<string, object> iterationBag = bag.ToDictionary(x => x.Key, x =>
             {
                 if (x.Value.GetType().GetInterfaces().Contains(typeof(System.Collections.IEnumerable)) && !(x.Value is string))
                 {
                     List<object> objects = (x.Value as System.Collections.IEnumerable).OfType<object>().ToList();
                     if (objects.Count > iteration)
                     {
                         return objects[iteration];
                     }
                     return objects.FirstOrDefault();
                 }
                 return x.Value;
             });
            return script(iterationBag);
        }

        /// <summary>
        /// Replaces placeholders outside tables first, then expands and fills tables; the document
        /// is changed in memory only until SaveAs.
        /// </summary>
        public void ProcessTemplate(Dictionary<string, object> dataBag)
        {


            // Collects paragraphs from whichever even, odd and first-page headers and footers
            // exist.
            List<Paragraph> footerParagraphs = new List<Paragraph>();
            List<Paragraph> headerParagraphs = new List<Paragraph>();
            if (document.Footers.even != null)
            {
                footerParagraphs.AddRange(document.Footers.even.Paragraphs);
            }
            if (document.Footers.odd != null)
            {
                footerParagraphs.AddRange(document.Footers.odd.Paragraphs);
            }
            if (document.Footers.first != null)
            {
                footerParagraphs.AddRange(document.Footers.first.Paragraphs);
            }

            if (document.Headers.even != null)
            {
                headerParagraphs.AddRange(document.Headers.even.Paragraphs);
            }
            if (document.Headers.odd != null)
            {
                headerParagraphs.AddRange(document.Headers.odd.Paragraphs);
            }
            if (document.Headers.first != null)
            {
                headerParagraphs.AddRange(document.Headers.first.Paragraphs);
            }
            List<Paragraph> documentParagraphs = document.Paragraphs;
            //Load all paragraph out of table.
            List<Paragraph> paragraphsOutsideTables = footerParagraphs.Union(headerParagraphs).Union(documentParagraphs).Where(x => x.ParentContainer != ContainerType.Cell).ToList();
            paragraphsOutsideTables.ForEach(paragraph =>
            {
                bindSyntax(dataBag, paragraph.Text).ForEach(x =>
                {
                    // When Result is empty and there are no list values, the placeholder is left
                    // in the text unchanged.
                    if (!String.IsNullOrEmpty(x.Result))
                    {
                        paragraph.ReplaceText(x.MatchedSyntax, x.Result, false, RegexOptions.None);
                    }
                    else if (x.Items != null && x.Items.Any() && x.Items.First().RetrievedValues != null && x.Items.First().RetrievedValues.Any())
                    {
                        // Outside tables a list placeholder cannot repeat, so it shows only the
                        // first value of the first referenced list.
                        paragraph.ReplaceText(x.MatchedSyntax, x.Items.First().RetrievedValues.First(), false, RegexOptions.None);
                    }
                });
            });
            //Load the body paragraphs out of table once more.
            List<Paragraph> normalParagraphs = document.Paragraphs.Where(x => x.ParentContainer != ContainerType.Cell).ToList();
            // Body paragraphs are read again from the document after the first pass and re-bound
            // against the bag.
            normalParagraphs.ForEach(paragraph =>
              {
                  bindSyntax(dataBag, paragraph.Text).ForEach(x =>
                   {
                       if (!String.IsNullOrEmpty(x.Result))
                       {
                           paragraph.ReplaceText(x.MatchedSyntax, x.Result);
                       }
                       else if (x.Items != null && x.Items.Any() && x.Items.First().RetrievedValues != null && x.Items.First().RetrievedValues.Any())
                       {
                           paragraph.ReplaceText(x.MatchedSyntax, x.Items.First().RetrievedValues.First());
                       }
                   });
              });




            // Tables are processed last, after all other paragraphs.
            insertRows(document, dataBag);
        }
        /// <summary>
        /// Each table row containing a list placeholder acts as a template: one copy is inserted
        /// per list element, filled in, and the template row is then removed.
        /// </summary>
        private void insertRows(DocX document, Dictionary<string, object> bag)
        {
            try
            {
                //Start process table
                document.Tables.ToList().ForEach(table =>
                {
                    //Get count of orginal rows
                    int extraRow = table.Rows.Count;
                    // Net number of rows added so far, so the loop bound extends over inserted
                    // rows.
                    int extraRowForPara = 0;
                    for (int i = 0; i < extraRow + extraRowForPara; i++)
                    {
                        // Set when any paragraph in the row has a list placeholder, which makes
                        // the whole row a template.
                        bool modifyingTable = false;
                        Row targetRow = table.Rows[i];
                        targetRow.Cells.ForEach(x => x.Paragraphs.ForEach(para =>
                        {
                            List<BindResult> bindResults = bindSyntax(bag, para.Text);
                            if (bindResults.Count > 0)
                            {
                                // Rows without list placeholders are filled in place.
                                if (bindResults.All(bindResult => bindResult.Type == BindResultType.Single))
                                {
                                    bindResults.ForEach(bindResult =>
                                    {
                                        para.ReplaceText(bindResult.MatchedSyntax, bindResult.Result);
                                    });
                                }
                                else
                                {
                                    modifyingTable = true;
                                }
                            }
                        }
                        ));
                        if (modifyingTable)
                        {
                            // Results are kept per cell and per paragraph so each copy's
                            // paragraphs can be matched by position.
                            List<List<List<BindResult>>> allBindResults = targetRow.Cells.Select(cell => cell.Paragraphs.Select(paragraph => bindSyntax(bag, paragraph.Text)).ToList()).ToList();
                            // The longest list referenced anywhere in the row sets the copy count,
                            // e.g. lists of 3 and 5 give 5 new rows.
                            int maxResult = allBindResults.SelectMany(bindResults => bindResults.SelectMany(x => x.SelectMany(y => y.Items ?? new List<BindResultItem>()))).Max(z => z.RetrievedValues.Count);
                            for (int j = 0; j < maxResult; j++)
                            {
                                // Inserting at i puts the copy above the template and pushes the
                                // template down; the following i++ keeps i on the template, so
                                // copies stay in element order.
                                Row newRow = table.InsertRow(targetRow, i);
                                for (int k = 0; k < newRow.Cells.Count; k++)
                                {
                                    Cell cell = newRow.Cells[k];
                                    // Relies on each copied cell having the same paragraphs as the
                                    // template cell.
                                    for (int l = 0; l < allBindResults[k].Count; l++)
                                    {
                                        var workingParagraph = cell.Paragraphs[l];
                                        allBindResults[k][l].ForEach(bindResult =>
                                      {
                                          // Single placeholders repeat in every copy; list
                                          // placeholders take the j-th value of their longest list
                                          // and become empty past its end.
                                          string result = bindResult.Result ?? string.Empty;
                                          var longestItem = bindResult.Items == null ? null : bindResult.Items.OrderByDescending(x => x.RetrievedValues.Count).FirstOrDefault();
                                          if (longestItem != null && longestItem.RetrievedValues.Count > j)
                                          {
                                              result = longestItem.RetrievedValues[j];
                                          }
                                          workingParagraph.ReplaceText(bindResult.MatchedSyntax, result);
                                      });
                                    }
                                }
                                i++;
                                extraRowForPara++;
                            }
                            // The template row sits at i after the copies; removing it and
                            // stepping i back makes the loop continue with the next original row.
                            table.RemoveRow(i);
                            i--;
                            extraRowForPara--;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Errors already naming a placeholder pass through; anything else becomes a
                // general table error.
                if (ex is GrasslandApplicationException)
                {
                    throw ex;
                }
                else
                {
                    throw new GrasslandApplicationException("Error when processing expression in table");
                }
            }
        }
        /// <summary>
        /// Writes the filled document to the given path and disposes it, so this must be the last
        /// call.
        /// </summary>
        public void SaveAs(string filename)
        {
            document.SaveAs(filename);
            document.Dispose();
        }

    }
}

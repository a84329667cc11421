/*
 * Defines the serializable seed model, helpers to store and look up seeds, and workflow activities
 * that apply a seed's actions to an object by reflection. A seed pairs a set of domain names,
 * optionally pinned to Ids, with named actions whose parameters name a property path and carry a
 * value. SeedEngine.Process picks the seeds whose domains match the supplied objects, orders them
 * from least to most Id-specific, and invokes a workflow activity with them. ReplaceA and ModifyA
 * are steps such a workflow can run: they write into the Item argument and append to Logs.
 * GeneralSeedRetriever loads and saves one seed collection per type name through a data context.
 */
using System;
using System.Activities;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using Grassland.Declarative;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Grassland.Domain;

namespace Grassland.Seeds
{
    #region COMPLEX TYPES
    /// <summary>
    /// XmlInclude registers the two action types so XmlSerializer can write and read them when they
    /// appear as object-typed parameter values inside the list.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(SeedTextPlacementAction))]
    [XmlInclude(typeof(SeedCalculationAction))]
    public class GrasslandSeeds : List<GrasslandSeed> { }

    [Serializable]
    public class GrasslandSeed
    {
        /// <summary>
        /// Domain names the seed applies to; RetrieveSeed and SeedEngine treat them as a set keyed
        /// by Name, where an Id pins the seed to one specific object.
        /// </summary>
        public List<GrasslandSeedDomain> Domains { get; set; }
        public List<GrasslandSeedAction> Actions { get; set; }
        public bool General { get; set; }
    }

    [Serializable]
    public class GrasslandSeedDomain
    {
        public string Name { get; set; }
        /// <summary>
        /// Null or empty means the seed applies to any object of that domain; otherwise it applies
        /// only to the object whose Id, as a string, equals it.
        /// </summary>
        public string Id { get; set; }
    }

    [Serializable]
    public class GrasslandSeedAction
    {
        public string Name { get; set; }
        public List<GrasslandSeedParameter> Parameters { get; set; }
    }

    [Serializable]
    public class GrasslandSeedParameter
    {
        public string Name { get; set; }
        /// <summary>
        /// For Replace actions this is a value convertible to the target property type; for Modify
        /// actions it is a SeedTextPlacementAction or a SeedCalculationAction.
        /// </summary>
        public object Value { get; set; }
    }

    [Serializable]
    public class SeedTextPlacementAction
    {
        public SeedTextPlacementAction()
        {
        }

        public SeedTextPlacementAction(TextPlacement placement, string text)
        {
            Placement = placement;
            Text = text;
        }
        public TextPlacement Placement { get; set; }

        public string Text { get; set; }
    }

    [Serializable]
    public class SeedCalculationAction
    {
        public SeedCalculationAction()
        {
            
        }

        public SeedCalculationAction(CalculationType calculation, decimal calculationValue)
        {
            Calculation = calculation;
            CalculationValue = calculationValue;
        }

        public CalculationType Calculation { get; set; }

        public decimal CalculationValue { get; set; }

    }
    #endregion


    #region EXTENTIONS
    public static class GrasslandSeedHelper
    {
        public static GrasslandSeeds RetrieveSeeds(this IDynamic Dynamic)
        {
            // An empty collection is created and stored on first access, so callers never get null
            // and later additions land in the stored property.
            if (!GrasslandDynamicHelper.ContainsProperty(Dynamic, "Seeds")) GrasslandDynamicHelper.SetProperty(Dynamic, "Seeds", new GrasslandSeeds());
            return GrasslandDynamicHelper.GetProperty<GrasslandSeeds>(Dynamic, "Seeds");
        }

        public static GrasslandSeed RetrieveSeed(this GrasslandSeeds seeds, List<GrasslandSeedDomain> domains)
        {

            // Matches only a seed with exactly the requested domain set. The name union must not
            // grow beyond the request, each requested name must occur once in the seed, and the
            // Ids must be equal or both empty. Example: the request {Customer:"7"} matches
            // {Customer:"7"} but not {Customer:""}, and not {Customer:"7", Region:""}, because
            // Region makes the union count 2. SingleOrDefault throws if two stored seeds match.
            return seeds.SingleOrDefault(x => x.Domains.Select(y=>y.Name).Union(domains.Select(y=>y.Name)).Count()==domains.Count && domains.All(y => { var z = x.Domains.Where(w => w.Name == y.Name); return z.Count() == 1 && (!string.IsNullOrEmpty(y.Id) ? z.Single().Id == y.Id : string.IsNullOrEmpty(z.Single().Id)); }));
        }

        public static void SetSeed(this GrasslandSeeds seeds, GrasslandSeed seed)
        {
            // Replacing instead of appending keeps at most one seed per domain set, which
            // RetrieveSeed's SingleOrDefault relies on.
            var s = seeds.RetrieveSeed(seed.Domains);
            if (s != null) seeds.Remove(s);
            seeds.Add(seed);
        }

        /// <summary>
        /// Null domains clears every seed; otherwise only the exact match, if there is one, is
        /// removed.
        /// </summary>
        public static void ClearSeed(this GrasslandSeeds seeds, List<GrasslandSeedDomain> domains=null)
        {
            if (domains != null)
            {
                var s = seeds.RetrieveSeed(domains);
                if (s!=null) seeds.Remove(s);
            }
            else
            {
                seeds.Clear();
            }
        }
    }

    #endregion

    public sealed class ReplaceA : CodeActivity
    {
        #region DESIGNER

        public InOutArgument<object> Item { get; set; }
        
        public InOutArgument<List<string>> Logs { get; set; }

        public InArgument<GrasslandSeed> Seed { get; set; }

        #endregion

        protected override void Execute(CodeActivityContext context)
        {
            var seed = context.GetValue<GrasslandSeed>(Seed);
            var item = context.GetValue<object>(Item);
            var logs = context.GetValue<List<string>>(Logs);
            // Returns early without a Replace action. Parameters from several Replace actions run
            // in order, so a later parameter for the same path overwrites an earlier one.
            if (!seed.Actions.Any(x => x.Name == "Replace")) return;

            foreach (var parameter in seed.Actions.Where(x => x.Name == "Replace").SelectMany(x => x.Parameters))
            {
                // The parameter Name is a property path. Its PropertyInfos are walked from the
                // item downward, reading each intermediate property and setting only the last one.
                var propertyInfos = PropertyHelper.GetPropertyPath(item, parameter.Name);
                if (propertyInfos == null || !propertyInfos.Any()) continue;
                // A failure while walking, converting or setting is caught, and that parameter is
                // skipped without a log entry, so the remaining parameters still run.
                try
                {
                    object target = item;
                    foreach (var child in propertyInfos)
                    {
                        if (propertyInfos.Last() == child)
                        {
                        
                            // A Nullable property is set by converting to its underlying type; for
                            // example, a Value of 5 becomes 5m for a decimal? property.
                            if (Nullable.GetUnderlyingType(child.PropertyType) != null)
                            {
                                var prop = Nullable.GetUnderlyingType(child.PropertyType);
                                child.SetValue(target, Convert.ChangeType(parameter.Value, prop));
                            }
                            else
                            {
                                child.SetValue(target, Convert.ChangeType(parameter.Value, child.PropertyType));
                            }
                            // The log line is added only after a successful set, using the
                            // property's display name.
                            logs.Add(string.Format("{0} adjusted", DisplayNameHelper.GetDisplayName(child)));
                        }
                        else
                        {
                            // Descends one level; the next PropertyInfo in the path is applied to
                            // this nested object.
                            target = child.GetValue(target);
                        }
                    }
                }
                catch (Exception)
                { }
            }
            
        }
    }

    public sealed class ModifyA : CodeActivity
    {
        #region DESIGNER

        public InOutArgument<object> Item { get; set; }

        public InOutArgument<List<string>> Logs { get; set; }

        public InArgument<GrasslandSeed> Seed { get; set; }

        #endregion

        protected override void Execute(CodeActivityContext context)
        {
            var seed = context.GetValue<GrasslandSeed>(Seed);
            var item = context.GetValue<object>(Item);
            var logs = context.GetValue<List<string>>(Logs);

            if (!seed.Actions.Any(x => x.Name == "Modify")) return;

            foreach (var parameter in seed.Actions.Where(x => x.Name == "Modify").SelectMany(x => x.Parameters))
            {
                var propertyInfos = PropertyHelper.GetPropertyPath(item, parameter.Name);
                if (propertyInfos == null || !propertyInfos.Any()) continue;
                try
                {
                    object target = item;
                    foreach (var child in propertyInfos)
                    {
                        if (propertyInfos.Last() == child)
                        {
                            // Unwrapping Nullable lets a decimal? property reach the numeric
                            // branch of modifyParameter.
                            if (Nullable.GetUnderlyingType(child.PropertyType) != null)
                            {
                                var propInfo = Nullable.GetUnderlyingType(child.PropertyType);
                                modifyParameter(target, child, parameter, propInfo);
                            }
                            else
                            {
                                modifyParameter(target, child, parameter, child.PropertyType);
                            }
                            logs.Add(string.Format("{0} adjusted", DisplayNameHelper.GetDisplayName(child)));
                        }
                        else
                        {
                            target = child.GetValue(target);
                        }
                    }
                }
                catch (Exception)
                { }
            }

        }

        /// <summary>
        /// propInfo is the unwrapped property type. Strings are combined using a
        /// SeedTextPlacementAction. Double and decimal values go through decimal arithmetic with a
        /// SeedCalculationAction and are then converted back; for example, a double 19.99 marked up
        /// by 10 percent becomes 21.989. For any other type, value stays null.
        /// </summary>
        private void modifyParameter(object target, PropertyInfo propertyInfo, GrasslandSeedParameter seedParameter, Type propInfo)
        {
            object value=null;

            if (propInfo == typeof(string))
            {
                var original = propertyInfo.GetValue(target) as string;
                var modifier = seedParameter.Value as SeedTextPlacementAction;
                value = SeedModification.Modify(original, modifier.Text, modifier.Placement);
            }
            else if (propInfo == typeof(double) || propInfo == typeof(decimal))
            {
                var original = Convert.ToDecimal(propertyInfo.GetValue(target));
                var modifier = seedParameter.Value as SeedCalculationAction;
                value = SeedModification.Modify(original, modifier.CalculationValue, modifier.Calculation);
            }
            propertyInfo.SetValue(target, Convert.ChangeType(value, propInfo));
        }
    }

    #region MODIFICATION

    public class SeedModification
    {
        /// <summary>
        /// The modifier is format argument 0 and the original is argument 1. With original "Blue"
        /// and modifier "New", InsertBefore gives "New Blue", InsertAfter gives "Blue New",
        /// InsertLineBefore gives "New \nBlue", and Replace gives "New". A placement not listed
        /// leaves the format empty, so the result is an empty string.
        /// </summary>
        public static string Modify(string original, string modifier, TextPlacement placement)
        {
            string modify = string.Empty;
            switch (placement)
            {
                case TextPlacement.InsertBefore:
                    modify = "{0} {1}";
                    break;
                case TextPlacement.InsertLineBefore:
                    modify = "{0} \n{1}";
                    break;
                case TextPlacement.InsertAfter:
                    modify = "{1} {0}";
                    break;
                case TextPlacement.InsertLineAfter:
                    modify = "{1} \n{0}";
                    break;
                case TextPlacement.Replace:
                    modify = "{0}";
                    break;
            }
            return string.Format(modify, modifier, original);
        }

        /// <summary>
        /// Percentages are whole numbers. With original 200 and modifier 10, the results are 180
        /// for MarkDownByPercent, 220 for MarkUpByPercent, 190 for MarkDown and 10 for Fixed. A
        /// calculation not listed returns the original.
        /// </summary>
        public static decimal Modify(decimal original, decimal modifier, CalculationType calculation)
        {
            switch (calculation)
            {
                case CalculationType.Fixed: return modifier;
                case CalculationType.MarkDown: return original - modifier;
                case CalculationType.MarkDownByPercent: return original * (1 - modifier / 100);
                case CalculationType.MarkUp: return original + modifier;
                case CalculationType.MarkUpByPercent: return original * (1 + modifier / 100);
            }
            return original;
        }
    }
    #endregion

    #region ENGINE

    public class SeedEngine
    {
        /// <summary>
        /// objects[0] must be the IWithSeed primer that holds the seeds, and the other tuples are
        /// named after domains. Every tuple, the primer included, becomes a workflow input under
        /// its Item1 name, so names must be distinct or Dictionary.Add throws.
        /// </summary>
        public string Process(Activity activity, Tuple<string, object>[] objects)
        {
            Logger.Write("start processing", "Debug");
            var inputs = new Dictionary<string, object>();
            Logger.Write("add items", "Debug");
            objects.ToList().ForEach(x => inputs.Add(x.Item1, x.Item2));
            Logger.Write("looking for primer", "Debug");
            var primer = objects.First().Item2 as IWithSeed;

            Logger.Write("primer: " + primer, "Debug");

            // Keeps the seeds whose domain set has exactly as many entries as there are supplied
            // names and contains all of them.
            var modifications = objects.Skip(1).Select(x => x.Item1).ToList();
            var seeds = primer.Seeds.Where(x =>
                    modifications.Count == x.Domains.Count &&
                    modifications.Intersect(x.Domains.Select(y => y.Name).ToList()).Distinct().Count() ==
                    modifications.Count);

            if (seeds.Any())
            {
                // Pairs each domain object's name with its Id as a string, or with an empty string
                // when the object does not implement IId.
                var ids = objects.Skip(1).Select(x =>
                    {
                        var Id = string.Empty;
                        if (x.Item2 is IId) Id = (x.Item2 as IId).Id.ToString();
                        return new Tuple<string, string>(x.Item1, Id);
                    }).ToList();

                // A pinned domain must equal the object's Id, while an unpinned domain matches any
                // object. Sorting by the number of pinned domains puts general seeds before
                // specific ones. Example: with seeds {Customer} and {Customer:"7"} and a Customer
                // whose Id is 7, both survive and the unpinned seed comes first.
                var seedsN = seeds.Where(x => x.Domains.All(y => string.IsNullOrEmpty(y.Id) || ids.Single(z => z.Item1 == y.Name).Item2 == y.Id)
                    ).OrderBy(x => x.Domains.Where(y => !string.IsNullOrEmpty(y.Id)).Count()).ToList();

                if (seedsN.Any())
                {
                    // The seeds are passed as an array under "Seeds". The activity must accept
                    // that input and return a "Logs" list, which is joined with newlines.
                    inputs.Add("Seeds", seedsN.ToArray());

                    var result = WorkflowInvoker.Invoke(activity, inputs);

                    var logs = result["Logs"] as List<string>;
                    return string.Join(Environment.NewLine, logs.ToArray());
                }
            }
            // Empty when no seed matches the supplied domains or Ids.
            return string.Empty;
        }
    }
    #endregion


    public class GeneralSeedRetriever : IGeneralSeedService
    {
        /// <summary>
        /// Filled by Unity property injection and used to resolve the data context registered under
        /// the name "Data".
        /// </summary>
        [Dependency]
        public IUnityContainer container { get; set; }

        public GenericSeed Retrieve(string typeFullName)
        {
            // Each call opens and disposes its own context.
            using (var dc = container.Resolve<IGrasslandDataContext>("Data"))
            {
                var x = dc.CreateQuery<GeneralSeed>("[GeneralSeeds]").SingleOrDefault(s => s.Subject == typeFullName);
                if (x != null)
                    return new GenericSeed(typeFullName, x.Dynamic.RetrieveSeeds());

                // With no stored row, an empty collection is returned under the same name, so
                // callers can add seeds and pass the result to Save.
                return new GenericSeed(typeFullName, new GrasslandSeeds());
            }
        }

        public void Save(GenericSeed genericSeed)
        {
            using (var dc = container.Resolve<IGrasslandDataContext>("Data"))
            {
                var x = dc.CreateQuery<GeneralSeed>("[GeneralSeeds]").SingleOrDefault(s => s.Subject == genericSeed.FullName);

                // Creates the row for a type name that has none yet.
                if (x == null) x = new GeneralSeed()
                {
                    Subject = genericSeed.FullName
                };

                GrasslandDynamicHelper.SetProperty(x.Dynamic, "Seeds", genericSeed.Seeds);

                x.Dynamic.Serialize();
                dc.ApplyChanges(x);
                dc.Save();
            }
        }
    }
}

// Stand-in for the BDD framework's feature, scenario and step data, its step definition attributes and its step bindings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TechTalk.SpecFlow.Bindings;
using TechTalk.SpecFlow.Bindings.Reflection;

namespace TechTalk.SpecFlow
{
    public enum ScenarioBlock
    {
        None,
        Given,
        When,
        Then
    }

    public enum StepDefinitionKeyword
    {
        Given,
        When,
        Then,
        And,
        But
    }

    public class FeatureInfo
    {
        public FeatureInfo(string language, string title)
        {
            Language = language;
            Title = title;
        }

        public string Language { get; }
        public string Title { get; }
    }

    public class ScenarioInfo
    {
        public ScenarioInfo(string title)
        {
            Title = title;
        }

        public string Title { get; }
    }

    public class FeatureContext
    {
        public CultureInfo BindingCulture { get; set; }
    }

    public class ScenarioContext
    {
        public ScenarioBlock CurrentScenarioBlock { get; set; }
    }

    public class ScenarioStepContext
    {
        public StepInfo StepInfo { get; set; }
    }

    public class StepInfo
    {
        public StepInstance StepInstance { get; set; }
        public BindingMatch BindingMatch { get; set; }
        public StepDefinitionType StepDefinitionType { get; set; }
        public string Text { get; set; }
        public string MultilineText { get; set; }
        public Table Table { get; set; }
    }

    public class StepInstance
    {
        public StepDefinitionType StepDefinitionType { get; set; }
        public string Keyword { get; set; }
        public string Text { get; set; }
        public string MultilineTextArgument { get; set; }
        public Table TableArgument { get; set; }
    }

    public class Table
    {
        private readonly string[] _header;
        private readonly List<string[]> _rows = new List<string[]>();

        public Table(params string[] header)
        {
            _header = header;
        }

        public void AddRow(params string[] values)
        {
            _rows.Add(values);
        }

        public string ToString(bool headersOnly, bool withNewline)
        {
            var rows = headersOnly ? new[] { _header } : new[] { _header }.Concat(_rows);
            return string.Concat(rows.Select(row => "|" + string.Join("|", row) + "|" + (withNewline ? Environment.NewLine : "")));
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public abstract class StepDefinitionBaseAttribute : Attribute
    {
        protected StepDefinitionBaseAttribute(string regex, StepDefinitionType type)
        {
            Regex = regex;
            Type = type;
        }

        public string Regex { get; }
        public StepDefinitionType Type { get; }
        public string Culture { get; set; }
    }

    public class GivenAttribute : StepDefinitionBaseAttribute
    {
        public GivenAttribute(string regex)
            : base(regex, StepDefinitionType.Given)
        {
        }
    }

    public class WhenAttribute : StepDefinitionBaseAttribute
    {
        public WhenAttribute(string regex)
            : base(regex, StepDefinitionType.When)
        {
        }
    }

    public class ThenAttribute : StepDefinitionBaseAttribute
    {
        public ThenAttribute(string regex)
            : base(regex, StepDefinitionType.Then)
        {
        }
    }
}

namespace TechTalk.SpecFlow.Bindings
{
    public enum StepDefinitionType
    {
        Given,
        When,
        Then
    }

    public enum HookType
    {
    }

    public interface IStepDefinitionBinding
    {
        Regex Regex { get; }
    }

    public class MethodBinding
    {
        public RuntimeBindingMethod Method { get; set; }
    }

    public class StepDefinitionBinding : MethodBinding, IStepDefinitionBinding
    {
        public StepDefinitionType StepDefinitionType { get; set; }
        public Regex Regex { get; set; }
    }

    public class BindingMatch
    {
        public BindingMatch(IStepDefinitionBinding stepBinding)
        {
            StepBinding = stepBinding;
        }

        public IStepDefinitionBinding StepBinding { get; }
    }

    public interface IBindingRegistry
    {
        IEnumerable<StepDefinitionBinding> StepDefinitions { get; }
    }

    /// <summary>
    /// The step definitions of the test assembly: one for each step attribute on a public method.
    /// </summary>
    public class BindingRegistry : IBindingRegistry
    {
        public BindingRegistry(Assembly testAssembly)
        {
            // Every type is scanned, but the framework takes step definitions only from classes
            // marked with its Binding attribute. The pattern is compiled as written, whereas the
            // framework anchors step patterns with ^ and $; TestExecutionEngine instead accepts a
            // match only when it covers the whole step text.
            StepDefinitions = (from type in testAssembly.GetTypes()
                               from method in type.GetMethods()
                               from attribute in method.GetCustomAttributes<StepDefinitionBaseAttribute>()
                               select new StepDefinitionBinding { Method = new RuntimeBindingMethod(method), StepDefinitionType = attribute.Type, Regex = new Regex(attribute.Regex) }).ToList();
        }

        public IEnumerable<StepDefinitionBinding> StepDefinitions { get; }
    }

    public interface IStepArgumentTypeConverter
    {
    }

    public interface IBindingInvoker
    {
    }

    public interface IHookBinding
    {
    }
}

namespace TechTalk.SpecFlow.Bindings.Reflection
{
    public class RuntimeBindingMethod
    {
        public RuntimeBindingMethod(MethodInfo methodInfo)
        {
            MethodInfo = methodInfo;
        }

        public MethodInfo MethodInfo { get; }
    }
}

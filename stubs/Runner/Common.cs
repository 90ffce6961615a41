// Stand-in for the test runner's shared types: step binding details, the supported provider names and the test assembly's path.
using System.Collections.Generic;
using System.IO;

namespace TechTalk.SpecRun.Common
{
    public enum StepDefinitionType
    {
        Given,
        When,
        Then
    }

    public class StepInstanceInformation
    {
        public StepInstanceInformation(StepDefinitionType type, string text, string multilineText, string table, string keyword)
        {
            Text = text;
            Table = table;
            Keyword = keyword;
        }

        public string Text { get; }
        public string Table { get; }
        public string Keyword { get; }
    }

    public class AttributeInformation
    {
        public string Regex { get; set; }
        public string Culture { get; set; }
    }

    public class TraceEventStepBindingInformation
    {
        public TraceEventStepBindingInformation(string stepText, string methodName, string regex, StepInstanceInformation stepInstance, string culture)
        {
            StepText = stepText;
            MethodName = methodName;
            Regex = regex;
            StepInstance = stepInstance;
            Culture = culture;
        }

        public string StepText { get; }
        public string MethodName { get; }
        public string Regex { get; }
        public StepInstanceInformation StepInstance { get; }
        public string Culture { get; }
        public List<AttributeInformation> Attributes { get; } = new List<AttributeInformation>();
    }

    public static class SupportedAdditionalUnitTestProviders
    {
        public static readonly string[] List = { "NUnit", "MsTest", "xUnit" };
    }

    public interface ITestAssemblyFullPathProvider
    {
        string GetTestAssemblyFullPath();
    }

    public class TestAssemblyFullPathProvider : ITestAssemblyFullPathProvider
    {
        private readonly string _testSourcePath;

        public TestAssemblyFullPathProvider(string testSourcePath)
        {
            _testSourcePath = testSourcePath;
        }

        public string GetTestAssemblyFullPath()
        {
            return Path.GetFullPath(_testSourcePath);
        }
    }
}

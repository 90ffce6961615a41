// Stand-in for the test runner's API: what the runner has set for the tests now running, the outcomes that end a test, and a runner that prints what it receives.
using System;
using TechTalk.SpecRun.Common;

namespace TechTalk.SpecRun
{
    public interface ISpecRunner
    {
        bool IsInitialized { get; }
        void StartArrangeStep();
        void StartActStep();
        void StartAssertStep();
        void WriteBusinessMessage(string message);
        void WriteTechMessage(string message);
        void LogStepBinding(TraceEventStepBindingInformation stepBindingInformation);
    }

    public static class SpecRunner
    {
        public static ISpecRunner Current { get; set; }
        public static string TestSourcePath { get; set; }
        public static bool IsDryRun { get; set; }

        public static void TestPending(string message)
        {
            throw new TestOutcomeException("Pending", message);
        }

        public static void TestInconclusive(string message)
        {
            throw new TestOutcomeException("Inconclusive", message);
        }

        public static void TestIgnored(string message)
        {
            throw new TestOutcomeException("Ignored", message);
        }
    }

    public class TestOutcomeException : Exception
    {
        public TestOutcomeException(string outcome, string message)
            : base(message)
        {
            Outcome = outcome;
        }

        public string Outcome { get; }
    }

    public class ConsoleSpecRunner : ISpecRunner
    {
        public bool IsInitialized
        {
            get { return true; }
        }

        public void StartArrangeStep()
        {
            Console.WriteLine("[arrange]");
        }

        public void StartActStep()
        {
            Console.WriteLine("[act]");
        }

        public void StartAssertStep()
        {
            Console.WriteLine("[assert]");
        }

        public void WriteBusinessMessage(string message)
        {
            Console.WriteLine("[business] " + message);
        }

        public void WriteTechMessage(string message)
        {
            Console.WriteLine("[tech] " + message);
        }

        public void LogStepBinding(TraceEventStepBindingInformation stepBindingInformation)
        {
            Console.WriteLine($"[binding] {stepBindingInformation.StepInstance.Keyword}{stepBindingInformation.StepText} -> {stepBindingInformation.MethodName} /{stepBindingInformation.Regex}/ {stepBindingInformation.Culture}");
            foreach (var attribute in stepBindingInformation.Attributes)
            {
                Console.WriteLine($"[binding]   attribute /{attribute.Regex}/ {attribute.Culture}");
            }
        }
    }
}

/*
 * Builds the step-binding trace record that SpecRun logs for the current step, using SpecFlow's
 * step and feature contexts. Collect gathers the matched binding, the reflected method when one
 * exists, and the step's keyword, text and arguments. It also records the culture of each step
 * definition attribute on that method. CanCollect reports whether a matched binding is present.
 */
using System;
using System.Reflection;
using TechTalk.SpecFlow;
using TechTalk.SpecFlow.Bindings;
using TechTalk.SpecFlow.Bindings.Reflection;
using TechTalk.SpecFlow.Infrastructure;
using TechTalk.SpecRun.Common;
using StepDefinitionType = TechTalk.SpecRun.Common.StepDefinitionType;

namespace TechTalk.SpecRun.SpecFlowPlugin.Runtime
{
    internal class StepBindingInformationCollector : IStepBindingInformationCollector
    {
        public TraceEventStepBindingInformation Collect(IContextManager contextManager)
        {
            var stepBinding = contextManager?.StepContext?.StepInfo?.BindingMatch?.StepBinding;
            MethodInfo methodInfo = null;
            // Method name and attribute details are only available when the binding is a
            // MethodBinding backed by RuntimeBindingMethod. For any other binding, methodInfo
            // stays null and the method name is reported as null.
            var methodBinding = stepBinding as MethodBinding;
            if (methodBinding != null)
            {
                var runtimeBindingMethod = methodBinding.Method as RuntimeBindingMethod;
                if (runtimeBindingMethod != null)
                    methodInfo = runtimeBindingMethod.MethodInfo;
            }

            // Unlike the chain above, these accesses and FeatureContext below are not
            // null-conditional, so Collect requires a step context with StepInfo and a feature
            // context.
            var stepInfo = contextManager.StepContext.StepInfo;
            var stepInstance = stepInfo.StepInstance;
            StepInstanceInformation stepInstanceInformation;
            // Prefers the parsed step instance and its own keyword. Without one, the keyword is
            // rebuilt from the definition type, so When becomes "When " with a trailing space.
            if (stepInstance != null)
                stepInstanceInformation = new StepInstanceInformation(ConvertStepDefinitionType(stepInstance.StepDefinitionType), stepInstance.Text, stepInstance.MultilineTextArgument, stepInstance.TableArgument?.ToString(false, true), stepInstance.Keyword);
            else
                stepInstanceInformation = new StepInstanceInformation(ConvertStepDefinitionType(stepInfo.StepDefinitionType), stepInfo.Text, stepInfo.MultilineText, stepInfo.Table?.ToString(false, true), stepInfo.StepDefinitionType.ToString() + " ");

            var traceEventStepBindingInformation = new TraceEventStepBindingInformation(stepInfo.Text, methodInfo?.Name, stepBinding?.Regex.ToString(), stepInstanceInformation, contextManager.FeatureContext.BindingCulture.Name);
            if (methodInfo != null)
            {
                foreach (var attribute in methodInfo.GetCustomAttributes())
                {
                    var stepAttribute = attribute as StepDefinitionBaseAttribute;
                    if (stepAttribute != null)
                    {
                        traceEventStepBindingInformation.Attributes.Add(new AttributeInformation
                        {
                            Regex = stepAttribute.Regex,
                            Culture = GetCulture(contextManager, stepAttribute)
                        });
                    }
                }
            }

            return traceEventStepBindingInformation;
        }

        public bool CanCollect(IContextManager contextManager)
        {
            return contextManager?.StepContext?.StepInfo?.BindingMatch?.StepBinding != null;
        }

        private string GetCulture(IContextManager contextManager, StepDefinitionBaseAttribute stepAttribute)
        {
            // An attribute culture that is empty or whitespace falls back to the feature's binding
            // culture name.
            if (!string.IsNullOrWhiteSpace(stepAttribute.Culture))
                return stepAttribute.Culture;

            return contextManager.FeatureContext.BindingCulture.Name;
        }

        private StepDefinitionType ConvertStepDefinitionType(TechTalk.SpecFlow.Bindings.StepDefinitionType stepDefinitionType)
        {
            switch (stepDefinitionType)
            {
                case TechTalk.SpecFlow.Bindings.StepDefinitionType.Given:
                    return StepDefinitionType.Given;
                case TechTalk.SpecFlow.Bindings.StepDefinitionType.When:
                    return StepDefinitionType.When;
                case TechTalk.SpecFlow.Bindings.StepDefinitionType.Then:
                    return StepDefinitionType.Then;
                // Only Given, When and Then map across; any other value throws
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}

/*
 * Extends the onboarding manager with named flows, each a list of transition steps that pair an
 * optional onboarding step with enter and exit events. Opening a flow hides every step, activates
 * the canvas and enters step 0. NextStep fires the current exit event and advances only when the
 * step allows it and a later step exists. The inherited step indices and maxStep refer to the
 * current flow's list, so a flow must be opened before NextStep or GoToStep is used.
 */
using System;
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace SkiGame
{
    public class MultiflowOnboardingManager : OnboardingManager
    {
        public OnboardingFlow[] onboardingFlows;
        private OnboardingFlow currentFlow = null;
        public UnityEvent OnCloseOnboarding;

        public void OpenOnboarding(string name)
        {
            OnboardingFlow flow = GetFlowByName(name);
            if (flow == null) { return; }

            OpenOnboarding(flow);
        }

        private OnboardingFlow GetFlowByName(string name)
        {
            foreach(OnboardingFlow flow in onboardingFlows)
            {
                // Names match without regard to case, and the first match wins; no match makes
                // OpenOnboarding(string) do nothing.
                if(flow.name.ToUpperInvariant() == name.ToUpperInvariant())
                {
                    return flow;
                }    
            }

            return null;
        }


        public void OpenOnboarding(OnboardingFlow flow)
        {
            SetAllStepsInactive(); 
            currentFlow = flow;
            // The inherited maxStep and currentStep are reused as indices into this flow's steps,
            // so a flow with 3 steps gives maxStep 2.
            maxStep = flow.flowSteps.Count - 1;
            OnboardingCanvas.gameObject.SetActive(true);
            currentStep = 0;
            GoToFlowStep(currentStep);
        }

        public override void CloseOnboarding()
        {
            OnCloseOnboarding?.Invoke();
            base.CloseOnboarding();
        }

        public void GoToFlowStep(int stepIndex)
        {
            if(stepIndex < 0) { return; }
            if(stepIndex > maxStep) { return; }

            currentStep = stepIndex;
            OnboardingTransitionStep transitionStep = currentFlow.flowSteps[stepIndex];
            // The enter event fires before the step is shown. A transition step with no onboarding
            // step only fires its event, and the previously shown step stays visible.
            transitionStep.enterStep?.Invoke();

            if (transitionStep.step != null)
            {   GoToStepWithoutEvents(transitionStep.step); }

        }

        public override void NextStep()
        {       
            OnboardingTransitionStep currentFlowStep = currentFlow.flowSteps[currentStep];
            currentFlowStep.exitStep?.Invoke();
            // The exit event fires even when progress is blocked or this is the last step; in
            // those cases currentStep does not change.
            if (currentFlowStep.progressToNextStep && currentStep + 1 <= maxStep)
            {   currentStep++;
                GoToFlowStep(currentStep);
            }
        }

        /// <summary>
        /// Shows a step from the inherited OnboardingSteps list without firing any transition
        /// events; null or unlisted steps are ignored.
        /// </summary>
        public void GoToStepWithoutEvents(OnboardingStep step)
        {
            if (!step) { return; }
            if (!OnboardingSteps.Contains(step)) { return; }

            SetAllStepsInactive();

            step.gameObject.SetActive(true);
            step.ShowStep();

            SetOverlaysForCurrentStep(step);

        }

        public void GoToStep(OnboardingTransitionStep flowStep)
        {
            if (flowStep == null) { return; }
            if (!currentFlow.flowSteps.Contains(flowStep)) { return; }

            // Finds the index of the first matching entry; the Contains check above ensures one
            // exists.
            for (int i = 0; i < currentFlow.flowSteps.Count; i++)
            {
                if (currentFlow.flowSteps[i] == flowStep)
                {
                    currentStep = i;
                    break;
                }
            }

            GoToFlowStep(currentStep);
        }

        protected void SetOverlaysForCurrentStep(OnboardingStep step)
        {
        }

        private void SetAllStepsInactive()
        {
            foreach (OnboardingStep step in OnboardingSteps)
            {
                if (step != null)
                {
                    step.gameObject.SetActive(false);
                }
            }
        }   
    }

    /// <summary>
    /// Serializable so flows and their steps can be edited in the inspector on the manager.
    /// </summary>
    [Serializable]
    public class OnboardingFlow
    {
        public string name;
        public List<OnboardingTransitionStep> flowSteps;

    }

    [Serializable]
    public class OnboardingTransitionStep
    {
        public UnityEvent enterStep;
        public OnboardingStep step;
        public UnityEvent exitStep;
        /// <summary>
        /// When false, NextStep still fires this step's exit event but does not advance.
        /// </summary>
        public bool progressToNextStep = true;

    }
}

/*
 * Runs a filter method from a button and records the filter's serialized state before and after
 * the call as a CommandFilterButton. If the method returns bool and gives false, the after
 * snapshot waits until the filter raises OnPreprocessed.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterFieldButton : FilterFieldAbstract<int, FilterMethod>
    {
        Filter beforeFilter;
        Filter afterFilter;

        public void Execute()
        {
            // The before snapshot is taken ahead of the call so the command holds the state from
            // before the method ran.
            this.beforeFilter = StudioJsonUtility.FromJSon<Filter>(StudioJsonUtility.ToJson(this.filter));
            if (this.field.info.ReturnType != typeof(bool))
            {
                this.field.info.Invoke(this.filter, new object[]{});
                this.afterFilter = StudioJsonUtility.FromJSon<Filter>(StudioJsonUtility.ToJson(this.filter));
                CommandManager.Execute(new CommandFilterButton(filter, filter.FilterIndex, beforeFilter, afterFilter));
            }
            else
            {
                if ((bool) this.field.info.Invoke(this.filter, new object[] {}))
                {
                    this.afterFilter = StudioJsonUtility.FromJSon<Filter>(StudioJsonUtility.ToJson(this.filter));
                    CommandManager.Execute(new CommandFilterButton(filter, filter.FilterIndex, beforeFilter, afterFilter));
                }
                else
                {
                    filter.OnPreprocessed += Filter_OnPreprocessed;
                }
            }
        }

        void Filter_OnPreprocessed()
        {
            // Unsubscribes first, so each deferred Execute records exactly one command.
            filter.OnPreprocessed -= Filter_OnPreprocessed;
            this.afterFilter = StudioJsonUtility.FromJSon<Filter>(StudioJsonUtility.ToJson(this.filter));
            CommandManager.Execute(new CommandFilterButton(filter, filter.FilterIndex, beforeFilter, afterFilter));
        }
        public override int GetValue()
        {
            return 1;
        }

        protected override void UpdateValue()
        {

        }

        protected override void Filter_OnChange()
        {
        }

        protected override int GetParsableValue()
        {
            return 1;

        }

        /// <summary>
        /// Both values are constant and never differ, so SetValue always falls through to the empty
        /// Filter_OnChange.
        /// </summary>
        protected override bool AreValuesDifferent(int first, int second)
        {
            return false;
        }
    }
}

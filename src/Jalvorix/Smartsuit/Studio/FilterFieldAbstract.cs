/*
 * Base for UI controls that edit one member of a Filter. Init hooks Filter_OnChange to the
 * filter's OnChange and stores the member, and it must run before Start, which copies the current
 * value into the control and sets the title. SetValue compares the control's parsed value with the
 * filter's value. A difference is applied through UpdateValue and announced by OnChange, while
 * equal input makes the control reload from the filter.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public abstract class FilterFieldAbstract<F1, F2> : StudioBehavior where F2 : FilterMemger
	{
		public delegate void FilterFieldDel();

        public event FilterFieldDel OnChange;
        public Text title;
		protected F2 field;

        protected Filter filter;

		private bool initializing = true;

		protected abstract void Filter_OnChange();
		protected new void Start()
		{
            initializing = true;
            base.Start();
			// Without Init, initializing stays true, so SetValue ignores all input for the life of
			// the control.
			if (filter == null)
				return;
			Filter_OnChange();

			title.text = field.Title;
            initializing = false;
		}

		protected void TriggerChange()
        {
            if (OnChange != null)
                OnChange();
        }

		public virtual void Init(Filter filter, F2 f)
		{
            filter.OnChange += Filter_OnChange;
            field = f;
            this.filter = filter;
        }
		
		public abstract F1 GetValue();
		protected abstract F1 GetParsableValue();
		protected abstract bool AreValuesDifferent(F1 first, F1 second);

		public void SetValue()
        {
			if (!initializing)
            {
                if(AreValuesDifferent(GetParsableValue(),GetValue()))
                {
					UpdateValue();
                    TriggerChange();
                }
                else
                {
					Filter_OnChange();
                }
            }
        }

        protected abstract void UpdateValue();

		protected new void OnDestroy()
		{
			base.OnDestroy();
			if (filter != null)
				filter.OnChange -= Filter_OnChange;
		}
    }
}

/*
 * Provides a curve cleanup helper and a registry that builds position widgets for a filter's
 * Vector3 fields. FilterWidgetInstantiator keeps two static maps keyed by filter: the widgets it
 * created, and the actions that detach each widget's sync handler from filter.OnChange. Call
 * DestroyWidgetsForFilter before calling InstantiateWidgetsForFilter again for the same filter,
 * because Dictionary.Add throws on a duplicate key.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio.Widgets;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters {

    public static class FilterTools {
        /// <summary>
        /// Walks keys from the end down to index 3. When a key is closer than minimumspace to the
        /// one before it and has a higher value, both keys are removed. Example: keys at 1.00 and
        /// 1.02 with values 5 and 3 and minimumspace 0.05 lose both. The length check skips an
        /// index left past the end after a double removal.
        /// </summary>
        public static void Clean(this StudioCurve curve, float minimumspace) {
            for (int i = curve.length - 1; i > 2; i--) {
                if(i >= curve.length) continue;
                float timeDif;
                BezierFrame a;

                a = curve.keys[i];
                timeDif = a.time - curve.keys[i - 1].time;

                if (timeDif < minimumspace) {
                    if (curve.keys[i].value > curve.keys[i - 1].value) {
                        curve.RemoveKey(i);
                        curve.RemoveKey(i - 1);
                    }
                }
            }
        }
    }

    public class FilterWidgetInstantiator {
        static Dictionary<Filter, List<PositionWidget>> filterToWidget = new Dictionary<Filter, List<PositionWidget>>();
        static Dictionary<Filter, List<System.Action>> filterToUnsubscribe = new Dictionary<Filter, List<System.Action>>();

        public static void InstantiateWidgetsForFilter(Filter filter) {
            filterToWidget.Add(filter, new List<PositionWidget>());
            filterToUnsubscribe[filter] = new List<System.Action>();
            foreach (FilterField field in filter.Fields) {
                if (SupportsPositionWidget(field)) {
                    // The widget starts at the field's current value, read by reflection.
                    PositionWidget widget = PositionWidget.CreateWidget<PositionWidget>(field.attr.Title, (Vector3) field.info.GetValue(filter));
                    FilterField persistentField = field;
                    // oldValue is captured at drag start, so the command recorded on OnChangeDone
                    // holds both the new value and the value before the drag.
                    Vector3 oldValue = Vector3.zero;
                    widget.OnDragStart += () => {
                        oldValue = widget.Value;
                    };
                    // While dragging, the field is written directly and the filter is notified,
                    // without going through CommandManager.
                    widget.OnChange += () => {
                        persistentField.info.SetValue(filter, widget.Value);
                        filter.NotifyChange();
                    };
                    widget.OnChangeDone += () => {
                        CommandManager.Execute(new CommandFilterField(filter, field, widget.Value, oldValue));
                    };
                    // SyncWidget pushes field changes made elsewhere back into the widget. Its
                    // unsubscribe action is stored so DestroyWidgetsForFilter can detach it.
                    void SyncWidget() {
                        widget.Value = (Vector3) field.info.GetValue(filter);
                    }
                    filter.OnChange += SyncWidget;
                    filterToUnsubscribe[filter].Add(() => filter.OnChange -= SyncWidget);
                    filterToWidget[filter].Add(widget);
                }
            }
        }

        static bool SupportsPositionWidget(FilterField field) {
            // Only fields flagged UseWidget and of type Vector3 get a widget.
            return field.attr.UseWidget && field.info.FieldType == typeof(Vector3);
        }

        /// <summary>
        /// Unknown filters are ignored. Otherwise the widgets are destroyed, the handlers detached,
        /// and both map entries removed, so the filter can be instantiated again.
        /// </summary>
        public static void DestroyWidgetsForFilter(Filter filter) {
            if (filterToWidget.ContainsKey(filter)) {
                foreach (PositionWidget widget in filterToWidget[filter]) {
                    widget.DestroyWidget();
                }

                if (filterToUnsubscribe.ContainsKey(filter)) {
                    foreach (System.Action unsubscribe in filterToUnsubscribe[filter]) {
                        unsubscribe();
                    }
                    filterToUnsubscribe.Remove(filter);
                }

                filterToWidget.Remove(filter);
            }
        }
    }
}

/*
 * Links a source property on the view model and a target property on the provider, and moves
 * values between them on each Update according to Mode. It relies on BindingProperty's change
 * tracking, so the first Update in the tracked modes only records values.
 */
using System;

namespace Ixvalin.ComponentModel.DataBinding
{
    [Obsolete("BindingPropertyGroup is deprecated", true)]
    public sealed class BindingPropertyGroup : BindingGroup
    {
        public BindingPropertyGroup(BindingProperty source, BindingProperty target, BindingMode mode, ushort priority)
            : base(priority)
        {
            Source = source;
            Target = target;
            Mode = mode;
        }

        public BindingProperty Source { get; private set; }
        public BindingProperty Target { get; private set; }
        public BindingMode Mode { get; private set; }

        public override void Update()
        {
            switch (Mode)
            {
                // The first Update writes nothing; if the source is 3 then and later becomes 4,
                // the target gets 4 on the Update after that.
                case BindingMode.OneWay:
                    {
                        object sourceValue;
                        if (Source.CheckChange(out sourceValue))
                        {
                            Target.Value = sourceValue;
                        }
                        break;
                    }
                // Copies the current source value on the very first Update, since CheckChange
                // hands it back even without a change, then switches to None so later Updates do
                // nothing.
                case BindingMode.OneTime:
                    {
                        object sourceValue;
                        Source.CheckChange(out sourceValue);
                        Target.Value = sourceValue;
                        Mode = BindingMode.None;
                        break;
                    }
                // Same as OneWay in reverse: target changes are written to the source.
                case BindingMode.OneWayToSource:
                    {
                        object targetValue;
                        if (Target.CheckChange(out targetValue))
                        {
                            Source.Value = targetValue;
                        }
                        break;
                    }
                // Both sides are polled before either is written, so when both changed in one
                // Update the source wins. A written value then shows as a change of the side it
                // was written to, so the next Update copies it back to the side that already holds
                // it.
                case BindingMode.TwoWay:
                    {
                        object sourceValue, targetValue;
                        var sourceChanged = Source.CheckChange(out sourceValue);
                        var targetChanged = Target.CheckChange(out targetValue);
                        if (sourceChanged)
                        {
                            Target.Value = sourceValue;
                        }
                        else if (targetChanged)
                        {
                            Source.Value = targetValue;
                        }
                        break;
                    }
                // Reached by OneTime after its single copy.
                case BindingMode.None:
                    break;
            }
        }
    }
}

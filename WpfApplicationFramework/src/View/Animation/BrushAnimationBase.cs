/*
 * Base for animations of Brush-typed properties. GetCurrentValue fills in missing default values
 * and checks argument types and clock state. It then hands the work to the subclass's
 * OnGetCurrentValueCore.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
    public abstract class BrushAnimationBase : AnimationTimeline
    {
        /// <summary>
        /// Black SolidColorBrush fallbacks are created on first need and reused by each later call
        /// on this instance that receives null defaults.
        /// </summary>
        private Brush _defaultOriginValue;
        private Brush _defaultDestinationValue;

        protected BrushAnimationBase()
        {
            
        }

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            // ReadPreamble, inherited from Freezable, checks that the instance is accessed on the
            // right thread before its state is read.
            this.ReadPreamble();
            if (defaultOriginValue == null)
            {
                if (this._defaultOriginValue == null)
                    this._defaultOriginValue = (Brush)new SolidColorBrush(Colors.Black);
                defaultOriginValue = (object)this._defaultOriginValue;
            }
            if (!(defaultOriginValue is Brush))
                throw new ArgumentException("defaultOriginValue is not Brush.", "defaultOriginValue");
            if (defaultDestinationValue == null)
            {
                if (this._defaultDestinationValue == null)
                    this._defaultDestinationValue = (Brush)new SolidColorBrush(Colors.Black);
                defaultDestinationValue = (object)this._defaultDestinationValue;
            }
            if (!(defaultDestinationValue is Brush))
                throw new ArgumentException("defaultDestinationValue is not Brush.", "defaultDestinationValue");
            if (animationClock == null)
                throw new ArgumentNullException("animationClock");            
            // A stopped clock returns the destination value without calling the subclass. Defaults
            // are substituted and type-checked before this point, so a non-Brush value still
            // throws.
            if (animationClock.CurrentState == ClockState.Stopped)
                return defaultDestinationValue;            
            return (object)this.OnGetCurrentValueCore((Brush)defaultOriginValue, (Brush)defaultDestinationValue, animationClock);
        }

        public override Type TargetPropertyType
        {
            get
            {
                return typeof(Brush);
            }
        }

        protected abstract Brush OnGetCurrentValueCore(Brush defaultOriginValue, Brush defaultDestinationValue, AnimationClock animationClock);
    }
}

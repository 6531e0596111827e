/*
 * Base class for the controls that edit one XPropProperty, holding the property and a string Value
 * that each subclass maps to its own widget. SetBindings reads the script conditions that name
 * this property and applies each one's current effect on Value or Enabled right away. It then
 * subscribes to the source property's value changes so the effect is reapplied later. The controls
 * in XmlConfigField.cs call it from their Load handlers.
 */
using System;
using System.Windows.Forms;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.XmlConfig;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.XmlConfigPlugin
{
    public abstract class XmlConfigControlBase : UserControl, IXmlConfigControl, IXmlConfigField
    {
        protected XPropProperty _property;

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DefaultValue("")]
        public abstract string Value { get; set; }

        public virtual XPropProperty Property
        {
            get { return _property; }
            set { _property = value; }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DefaultValue(false)]
        public virtual bool Required
        {
            // A property whose data type is "connection_name", compared case-insensitively, is
            // required regardless of its own Required flag.
            get { return _property.DataType.EqualsIgnoreCase("connection_name") || _property.Required; }
        }

        /// <summary>
        /// Set the bindings for any conditions
        /// </summary>
        public virtual void SetBindings()
        {
            var cons = new System.Collections.Generic.List<XPropCondition>();
            try
            {
                // FindConditions runs only when the configuration has a script with at least one
                // condition; otherwise the empty list leaves the loop with nothing to do.
                if (null != Property.Configuration.Script && Property.Configuration.Script.Conditions.Count > 0)
                    cons = Property.Configuration.Script.FindConditions(Property.Name);

                // FindConditions may return null, which ends binding with no change to the
                // control.
                if (null == cons)
                    return;

                foreach (var con in cons)
                {
                    // Only conditions whose source attribute names Value or AuxValue
                    // are applied; every other source attribute is skipped.
                    if (!XPropCondition.Type.Value.ToString().Equals(con.SourceAttribute, StringComparison.OrdinalIgnoreCase)
                        && !XPropCondition.Type.AuxValue.ToString().Equals(con.SourceAttribute, StringComparison.OrdinalIgnoreCase))
                        continue;
                    switch (con.ConditionType)
                    {
                        case XPropCondition.Type.IsTrue:
                            if (con.TargetAttribute.EqualsIgnoreCase("enabled"))
                                this.Enabled = con.Source.BooleanValue;
                            break;
                        case XPropCondition.Type.Value:
                            if (con.TargetAttribute.EqualsIgnoreCase("value"))
                                Value = con.Source.Value;
                            break;
                        case XPropCondition.Type.AuxValue:
                            if (con.TargetAttribute.EqualsIgnoreCase("value"))
                                Value = con.Source.EnumValue.AuxValue;
                            else if (con.TargetAttribute.EqualsIgnoreCase("enabled"))
                                this.Enabled = con.Condition.Equals(con.Source.Value);
                            break;
                        default:
                            break;
                    }

                    // One handler is subscribed per applied condition, repeating the same cases
                    // with the changed property from the event arguments, so later edits to the
                    // source keep updating this control.
                    con.Source.XPropertyValueChanged += (sender, args) =>
                    {
                        switch (con.ConditionType)
                        {
                            case XPropCondition.Type.IsTrue:
                                if (con.TargetAttribute.EqualsIgnoreCase("enabled"))
                                    this.Enabled = args.Property.BooleanValue;
                                break;
                            case XPropCondition.Type.Value:
                                if (con.TargetAttribute.EqualsIgnoreCase("value"))
                                    Value = args.Property.Value;
                                break;
                            case XPropCondition.Type.AuxValue:
                                if (con.TargetAttribute.EqualsIgnoreCase("value"))
                                    Value = args.Property.EnumValue.AuxValue;
                                else if (con.TargetAttribute.EqualsIgnoreCase("enabled"))
                                    this.Enabled = con.Condition.Equals(con.Source.Value);
                                break;
                            default:
                                break;
                        }
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so conditions after the failing one are
                // neither applied nor subscribed.
                Log.LogException(ex, false);
            }
        }

        public virtual XPropProperty GetXProperty()
        {
            return _property;
        }

        public virtual bool ValidateField()
        {
            // Accepts by default; subclasses that need checks override it.
            return true;
        }
    }
}

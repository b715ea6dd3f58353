/*
 * Points at one value: either a named public property on Object, read and written by reflection on
 * every call, or, when there is no object and the property name is empty, a virtual value stored
 * in the Prop itself. A non-null default is written through SetValue at construction; if the
 * runtime type has no property of that name, writes do nothing and reads return null.
 */
using System;
using System.Reflection;

using Android.Content;
using Android.Graphics;

using Dasho;
namespace Dasho.Common
{
    class Prop
    {
        public object Object { get; set; }
        public string PropName { get; set; }
        public string Name { get; set; }
        public bool IsVirtual { get; set; }//Виртаульная, то есть такого свойства менеджера не заложено - устанавливается напрямую в менеджер (дашборд)
        private object virtualPropValue;

        public Prop(string name, object obj=null, string propName="", object defaultValue = null)
        {
            Object = obj;
            Name = name;
            PropName = propName;
            if (Object == null && propName == "")
            {
                IsVirtual = true;
                virtualPropValue = defaultValue;
            }
            else if (defaultValue != null)
                SetValue(defaultValue);
        }

        public void SetValue(object value)
        {
            if (IsVirtual)
                virtualPropValue = value;
            else if(Object.GetType().GetProperty(PropName) != null)
                    Object.GetType().GetProperty(PropName).SetValue(Object, value);
        }
        public virtual object GetValue()
        {
            if (!IsVirtual && Object.GetType().GetProperty(PropName) != null)
                return Object.GetType().GetProperty(PropName).GetValue(Object);
            else return virtualPropValue;
        }
    }
}

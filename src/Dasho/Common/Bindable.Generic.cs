/*
 * Holds a value and pushes every Set down to bound instances: one created with, or later given, a
 * bind adds itself to that source's Binded list, and Set stores the value, raises OnChange, then
 * calls Set on each listed instance, which repeats this for its own list.
 */
using System.Collections.Generic;

namespace Dasho.Common
{
    abstract partial class Bindable<T>
    {
        protected T val;

        public event System.Action<Bindable<T>> OnChange;
        public List<Bindable<T>> Binded { get; private set; } = new List<Bindable<T>>();
        private Bindable<T> bind;

        public Bindable(Bindable<T> bind = null)
        {
            CreateBond(bind);
        }

        public void CreateBond(Bindable<T> bind)
        {
            this.bind = bind;
            if (bind != null)
                lock (bind.Binded)
                {
                    bind.Binded.Add(this);
                }
        }

        public void RemoveBond()
        {
            if (bind != null)
                lock (bind.Binded)
                {
                    bind.Binded.Remove(this);
                }
        }

        ~Bindable()
        {
            RemoveBond();
        }
        protected virtual void valueChanged()
        {
            OnChange?.Invoke(this);
        }

        public virtual void Set(T v)
        {
            val = v;
            valueChanged();
            // Locks the same list that the bound instances' CreateBond and RemoveBond lock, so
            // those calls wait until the propagation finishes.
            lock (Binded)
            {
                foreach (Bindable<T> b in Binded)
                {
                    b.Set(val);
                }
            }
        }
    }
}

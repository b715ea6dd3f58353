/*
 * Holds a value that can be chained. Calling Set on one Bindable raises its OnChange, then sets
 * the same value on each Bindable created with it as the bind argument, which repeats down the
 * chain.
 */
using System.Collections.Generic;

namespace Dasho.Common
{
    abstract partial class Bindable
    {
        protected object val;

        public event System.Action<Bindable> OnChange;
        public List<Bindable> Binded { get; private set; } = new List<Bindable>();
        private Bindable bind;

        public Bindable(Bindable bind = null)
        {
            // Adding this instance to the parent's Binded list is what lets the parent's Set reach
            // it; the finalizer removes it again.
            this.bind = bind;
            if(bind != null)
                lock (bind.Binded)
                {
                    bind.Binded.Add(this);
                }
        }

        ~Bindable()
        {
            if (bind != null)
                lock (bind.Binded)
                {
                    bind.Binded.Remove(this);
                }
        }
        protected virtual void valueChanged()
        {
            OnChange?.Invoke(this);
        }

        public virtual void Set(object v)
        {
            val = v;
            valueChanged();
            // The lock guards the list against the constructor and finalizer of other instances
            // adding or removing entries during the walk.
            lock (Binded)
            {
                foreach (Bindable b in Binded)
                {
                    b.Set(val);
                }
            }
        }
    }
}

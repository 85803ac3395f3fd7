/*
 * Generic base for OBD-II PID requests. Derived types supply mode, PID, timeout, name, formula and
 * InterpretRawResponseData, and can set Result through its protected setter. The base holds the
 * unit and a Flee expression context that imports Math and reads integers as doubles.
 * ValidateResponse checks the first two bytes of a reply against mode and PID, and DeepCopy gives
 * a copy that owns its own Unit.
 */
using Flee.PublicTypes;
using QuavoRix;
using NorleFen;
using BrivaVik.Units;
using System;
using System.Collections.Generic;

namespace Velbebex.Automotive.OBD.Commands
{
    public abstract class ObdiiBase<T> : IObdiiPidLowerRequest, IObdiiModeLowerRequest, NorleFen.IDeepCopy<IObdiiPidLowerRequest>, IDuplicateCheck, ICloneable
    {
        public const int StandardTimeout = 150;
        public byte TestModeInResponseMessage
        {
            // The reply carries the mode plus 0x40, e.g. mode 0x01 is answered as 0x41.
            get { return (byte)((byte)TestMode + 0x40);  }
        }

        private int failedResponseCount;
        public int FailedResponseCount
        {
            get { return this.failedResponseCount; }
            set { this.failedResponseCount = value; }
        }

        private T result;

        public T Result
        {
            get { return this.result; }
            protected set { this.result = value; }
        }

        private UnitBase unit;
        public UnitBase Units
        {
            get { return this.Unit; }
            set { this.Unit = value; }
        }

        protected ObdiiBase()
        {
            this.Unit = StaticUnits.Unit;

            // With IntegersAsDoubles, integer literals in a formula are treated as doubles, so 1/2
            // yields 0.5.
            this.context = new ExpressionContext();
            this.Context.Imports.AddType(typeof(Math));
            this.Context.Options.IntegersAsDoubles = true;
        }

        protected UnitBase Unit
        {
            get { return this.unit; }
            set { this.unit = value; }
        }

        private IGenericExpression<double> expression;
        protected IGenericExpression<double> GenericExpression
        {
            get { return this.expression; }
            set { this.expression = value; }
        }

        private ExpressionContext context;
        protected ExpressionContext Context
        {
            get { return this.context; }
        }

        // Obdii System
        public abstract ObdiiMode TestMode { get; }
        public abstract byte Pid { get; }

        public abstract uint TimeoutInMilliseconds { get; }
        public abstract string Name { get; }
        public abstract string Formula { get; }
        public abstract void InterpretRawResponseData(byte[] response);

        public bool ValidateResponse(List<byte> response)
        {
            // Needs at least two bytes. Clearing bit 0x40 lets 0x41 match mode 0x01, e.g. [0x41,
            // 0x0D, ...] matches mode 1 PID 0x0D.
            return ((response[0] & ~0x40) == (byte)this.TestMode) && (response[1] == this.Pid);
        }


        public IObdiiPidLowerRequest DeepCopy()
        {
            // MemberwiseClone shares reference fields such as the expression context with the
            // original; only Unit is replaced, in PerformManualCloningOperations.
            IObdiiPidLowerRequest clone = (IObdiiPidLowerRequest)this.MemberwiseClone();
            this.PerformManualCloningOperations(clone);
            return clone;
        }

        protected virtual void PerformManualCloningOperations(IObdiiPidLowerRequest newClone)
        {
            ObdiiBase<T> specialisedClone = newClone as ObdiiBase<T>;

            // Clone the Unit
            if (Global.Assigned<ObdiiBase<T>, UnitBase>(specialisedClone, this.Unit))
            {
                specialisedClone.Unit = Unit.Clone() as UnitBase;
            }
        }

        public object Clone()
        {
            return DeepCopy();
        }

        public bool IsDuplicate(IObdiiPidLowerRequest pid)
        {
            // Only ObdiiBase<double> instances can match, and any other request is never a
            // duplicate; otherwise Pid and both formulas after StringTools.RemoveWhitespace are
            // compared.
            if (!(pid is ObdiiBase<double> found))
            {
                return false;
            }
            else
            {
                return found.Pid == this.Pid && StringTools.RemoveWhitespace(found.Formula) == StringTools.RemoveWhitespace(this.Formula);
            }
        }
    }
}

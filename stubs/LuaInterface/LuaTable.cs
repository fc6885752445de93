// Stand-in for ToLua: LuaTable and LuaFunction, references to a Lua table and a Lua function.
using System;
using MoonSharp.Interpreter;

namespace LuaInterface
{
    public class LuaTable
    {
        internal Table kTable = null;

        internal LuaTable(Table kTable)
        {
            this.kTable = kTable;
        }

        /// <summary>
        /// The function stored under that name, or null when there is none.
        /// </summary>
        public LuaFunction GetLuaFunction(string strName)
        {
            DynValue kValue = kTable.Get(strName);

            return kValue.Type == DataType.Function ? new LuaFunction(kValue.Function) : null;
        }

        public void Dispose()
        {
            // ToLua frees its reference here; the table is left to the collector.
        }
    }

    public class LuaFunction : IDisposable
    {
        internal Closure kClosure = null;

        internal LuaFunction(Closure kClosure)
        {
            this.kClosure = kClosure;
        }

        public void Call()
        {
            call();
        }

        public void Call<T1>(T1 arg1)
        {
            call(arg1);
        }

        public void Call<T1, T2>(T1 arg1, T2 arg2)
        {
            call(arg1, arg2);
        }

        public void Call<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3)
        {
            call(arg1, arg2, arg3);
        }

        public void Call<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            call(arg1, arg2, arg3, arg4);
        }

        private void call(params object[] args)
        {
            DynValue[] values = new DynValue[args.Length];

            for (int i = 0; i < args.Length; ++i)
            {
                values[i] = DynValue.FromObject(kClosure.OwnerScript, args[i]);
            }

            LuaState.call(DynValue.NewClosure(kClosure), values);
        }

        public void Dispose()
        {
            // ToLua frees its reference here; the closure is left to the collector.
        }

        /// <summary>
        /// Two references to the same Lua function are equal, so YZEvent finds a handler again.
        /// </summary>
        public override bool Equals(object obj)
        {
            LuaFunction kOther = obj as LuaFunction;

            return kOther != null && kOther.kClosure == kClosure;
        }

        public override int GetHashCode()
        {
            return kClosure.GetHashCode();
        }
    }
}

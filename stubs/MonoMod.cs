// Stand-in for the IL-hook library (MonoMod.Cil, IL.RoR2): a manipulator reads the stand-in's own
// TarTetherController.DoDamageTick as real IL (read with Mono.Cecil), matches patterns in it and
// emits code at the cursor; the method is then rebuilt with that code and runs on every tick.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Mono.Cecil;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using CecilOpCode = Mono.Cecil.Cil.OpCode;
using EmitOpCode = System.Reflection.Emit.OpCode;

namespace MonoMod.Cil
{
    public enum MoveType { Before, AfterLabel, After }

    public class ILContext
    {
        public delegate void Manipulator(ILContext il);

        internal readonly MethodDefinition method;
        internal readonly List<Instruction> instructions;

        /// <summary>What the manipulators emitted, each before the original instruction at its index.</summary>
        internal readonly List<(int index, CecilOpCode opcode, object operand)> inserted = new List<(int, CecilOpCode, object)>();

        internal ILContext(MethodDefinition method)
        {
            this.method = method;
            instructions = method.Body.Instructions.ToList();
        }
    }

    public class ILCursor
    {
        private readonly ILContext context;
        private int index;

        public ILCursor(ILContext context) => this.context = context;

        /// <summary>Moves to the next place where the predicates match in a row; throws when there is none.</summary>
        public ILCursor GotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates)
        {
            List<Instruction> body = context.instructions;
            for (int start = index; start + predicates.Length <= body.Count; start++)
            {
                if (!predicates.Select((match, i) => match(body[start + i])).All(matched => matched)) continue;
                index = moveType == MoveType.After ? start + predicates.Length : start;
                return this;
            }
            throw new KeyNotFoundException($"No match for the pattern in {context.method.FullName}");
        }

        public ILCursor Emit(CecilOpCode opcode, int operand)
        {
            context.inserted.Add((index, opcode, operand));
            return this;
        }

        /// <summary>Emits a call to the delegate, which takes the values on the stack as its arguments.</summary>
        public int EmitDelegate<T>(T callback) where T : Delegate
        {
            context.inserted.Add((index, Mono.Cecil.Cil.OpCodes.Call, callback));
            return index;
        }
    }

    public static class ILPatternMatchingExt
    {
        public static bool MatchLdarg(this Instruction instr, int value) => ArgOrLocal(instr, Code.Ldarg, value);

        public static bool MatchLdloc(this Instruction instr, int value) => ArgOrLocal(instr, Code.Ldloc, value);

        public static bool MatchLdfld<T>(this Instruction instr, string name) =>
            instr.OpCode.Code == Code.Ldfld && instr.Operand is FieldReference field && field.Name == name && field.DeclaringType.FullName == typeof(T).FullName;

        public static bool MatchCallOrCallvirt<T>(this Instruction instr, string name) =>
            (instr.OpCode.Code == Code.Call || instr.OpCode.Code == Code.Callvirt) && instr.Operand is MethodReference method &&
            method.Name == name && method.DeclaringType.FullName == typeof(T).FullName;

        // Takes the short and long forms alike (ldarg.0, ldarg.s, ldarg).
        private static bool ArgOrLocal(Instruction instr, Code longForm, int value)
        {
            string name = instr.OpCode.Name, family = longForm == Code.Ldarg ? "ldarg" : "ldloc";
            if (name == family + "." + value) return true;
            if (name != family && name != family + ".s") return false;
            switch (instr.Operand)
            {
                case ParameterDefinition parameter: return parameter.Sequence == value;
                case VariableDefinition variable: return variable.Index == value;
                default: return false;
            }
        }
    }
}

namespace IL.RoR2
{
    public static class TarTetherController
    {
        private static ILContext.Manipulator manipulators;
        private static Action<global::RoR2.TarTetherController> patched;
        private static readonly List<Delegate> callbacks = new List<Delegate>();

        public static event ILContext.Manipulator DoDamageTick
        {
            add
            {
                manipulators += value;
                patched = GameStandIn.ILRebuilder.Rebuild<global::RoR2.TarTetherController>("DoDamageTick", manipulators, callbacks);
            }
            remove
            {
                manipulators -= value;
                patched = manipulators == null ? null : GameStandIn.ILRebuilder.Rebuild<global::RoR2.TarTetherController>("DoDamageTick", manipulators, callbacks);
            }
        }

        internal static void Tick(global::RoR2.TarTetherController controller)
        {
            if (patched != null) patched(controller);
            else controller.DoDamageTick();
        }

        /// <summary>Runs an emitted delegate; the rebuilt method calls it by its number.</summary>
        internal static void Invoke<TFirst, TSecond>(TFirst first, TSecond second, int callback) =>
            ((Action<TFirst, TSecond>)callbacks[callback])(first, second);
    }
}

namespace GameStandIn
{
    internal static class ILRebuilder
    {
        private static readonly Dictionary<short, EmitOpCode> opcodes = typeof(System.Reflection.Emit.OpCodes)
            .GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (EmitOpCode)f.GetValue(null)).ToDictionary(o => o.Value);

        /// <summary>
        /// Reads the parameterless instance method's IL, lets the manipulators change it, and builds
        /// it again as a dynamic method that takes the instance.
        /// </summary>
        public static Action<T> Rebuild<T>(string methodName, ILContext.Manipulator manipulators, List<Delegate> callbacks)
        {
            Type owner = typeof(T);
            MethodInfo original = owner.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            using (AssemblyDefinition assembly = AssemblyDefinition.ReadAssembly(owner.Assembly.Location))
            {
                MethodDefinition definition = assembly.MainModule.GetType(owner.FullName).Methods.First(m => m.Name == methodName && !m.HasParameters);
                var context = new ILContext(definition);
                manipulators(context);

                var dynamicMethod = new DynamicMethod(methodName + "_Patched", typeof(void), new[] { owner }, owner, true);
                ILGenerator il = dynamicMethod.GetILGenerator();
                LocalBuilder[] locals = original.GetMethodBody().LocalVariables.Select(l => il.DeclareLocal(l.LocalType)).ToArray();
                Dictionary<Instruction, Label> labels = context.instructions.ToDictionary(i => i, i => il.DefineLabel());
                for (int i = 0; i < context.instructions.Count; i++)
                {
                    foreach (var (_, opcode, operand) in context.inserted.Where(e => e.index == i))
                        EmitInserted(il, opcode, operand, callbacks);
                    il.MarkLabel(labels[context.instructions[i]]);
                    EmitOriginal(il, context.instructions[i], owner.Module, locals, labels);
                }
                return (Action<T>)dynamicMethod.CreateDelegate(typeof(Action<T>));
            }
        }

        private static void EmitInserted(ILGenerator il, CecilOpCode opcode, object operand, List<Delegate> callbacks)
        {
            if (operand is Delegate callback)
            {
                Type[] arguments = callback.GetType().GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
                callbacks.Add(callback);
                il.Emit(System.Reflection.Emit.OpCodes.Ldc_I4, callbacks.Count - 1);
                il.Emit(System.Reflection.Emit.OpCodes.Call, typeof(IL.RoR2.TarTetherController).GetMethod("Invoke", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(arguments));
                return;
            }
            il.Emit(opcodes[opcode.Value], (short)(int)operand);
        }

        private static void EmitOriginal(ILGenerator il, Instruction instr, Module module, LocalBuilder[] locals, Dictionary<Instruction, Label> labels)
        {
            EmitOpCode opcode = opcodes[instr.OpCode.Value];
            switch (instr.Operand)
            {
                case null: il.Emit(opcode); break;
                case FieldReference field: il.Emit(opcode, module.ResolveField(field.MetadataToken.ToInt32())); break;
                case MethodReference method:
                    MethodBase resolved = module.ResolveMethod(method.MetadataToken.ToInt32());
                    if (resolved is ConstructorInfo constructor) il.Emit(opcode, constructor);
                    else il.Emit(opcode, (MethodInfo)resolved);
                    break;
                case TypeReference type: il.Emit(opcode, module.ResolveType(type.MetadataToken.ToInt32())); break;
                case VariableDefinition variable: il.Emit(opcode, locals[variable.Index]); break;
                case Instruction target: il.Emit(opcode, labels[target]); break;
                case string text: il.Emit(opcode, text); break;
                case sbyte small: il.Emit(opcode, small); break;
                case int number: il.Emit(opcode, number); break;
                case float single: il.Emit(opcode, single); break;
                default: throw new NotSupportedException($"IL operand {instr.Operand} of {instr.OpCode}");
            }
        }
    }
}

/*
 * Lets the Unity container build types of this assembly through their internal constructor:
 * ConfigureContainer registers each qualifying type, and SelectMember later picks that constructor
 * and stores its parameter types, which Data then returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Unity;

namespace Obrotro.GroupPolicy.DataModel
{
    internal class InjectionInternalConstructor : InjectionConstructor
    {
        public static void ConfigureContainer(IUnityContainer container)
        {
            // Types with zero or several internal constructors are skipped, so Single in
            // SelectMember always finds exactly one.
            var types = Assembly.GetExecutingAssembly().GetTypes()
                .Where(type => GetInternalConstructors(type).Count() == 1);
            foreach (var type in types)
            {
                container.RegisterType(type, new InjectionInternalConstructor());
            }
        }

        /// <summary>
        /// Empty until SelectMember runs, so Data returns no parameter types before then.
        /// </summary>
        private Type[] _parameterTypes = Type.EmptyTypes;

        protected override ConstructorInfo SelectMember(Type typeToCreate, InjectionMember member)
        {
            var constructor = GetInternalConstructors(typeToCreate).Single();
            // Overwritten on each SelectMember call, so Data reflects the last type selected.
            _parameterTypes = (from p in constructor.GetParameters() select p.ParameterType).ToArray();
            return constructor;
        }

        public override object[] Data
        {
            get { return _parameterTypes; }
        }

        private static IEnumerable<ConstructorInfo> GetInternalConstructors(Type type)
        {
            // IsAssembly matches only plain internal constructors, so protected internal and
            // private ones are not counted.
            return type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).Where(c => c.IsAssembly);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.ObjectBuilder;

namespace Obrotro.GroupPolicy.DataModel
{
    /// <summary>
    /// Lets Unity build types through their single internal constructor.
    /// </summary>
    internal class InjectionInternalConstructor : InjectionMember
    {
        public static void ConfigureContainer(IUnityContainer rtn)
        {
            // Types with zero or several internal constructors are skipped, so Single in
            // AddPolicies always finds exactly one.
            var types = Assembly.GetExecutingAssembly().GetTypes()
                .Where(type => GetInternalConstructors(type).Count() == 1);
            foreach (var type in types)
            {
                rtn.RegisterType(type, new InjectionInternalConstructor());
            }
        }

        public override void AddPolicies(Type typeToCreate, string name, IPolicyList policies)
        {
            var constructor = GetInternalConstructors(typeToCreate).Single();
            // Each parameter is resolved from the container by its declared type.
            var parameterValues = InjectionParameterValue.ToParameters(
                (from p in constructor.GetParameters() select p.ParameterType).ToArray());
            policies.Set<IConstructorSelectorPolicy>(
                new SpecifiedConstructorSelectorPolicy(constructor, parameterValues.ToArray()),
                new NamedTypeBuildKey(typeToCreate, name));
        }

        private static IEnumerable<ConstructorInfo> GetInternalConstructors(Type type)
        {
            // IsAssembly keeps only internal constructors; private and protected ones are
            // excluded.
            return type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).Where(c => c.IsAssembly);
        }
    }
}

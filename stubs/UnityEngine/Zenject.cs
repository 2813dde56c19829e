// Stand-in for Zenject: a container that builds a bound class through its constructor from the given
// arguments and the bound instances, and the scriptable-object installer. Not the library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    public class DiContainer
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public void BindInstance<T>(T p_instance)
        {
            _instances[typeof(T)] = p_instance;
        }

        public BindStatement<T> Bind<T>()
        {
            return new BindStatement<T>(this);
        }

        internal void Build(Type p_contract, Type p_concrete, object[] p_arguments)
        {
            ConstructorInfo constructor = p_concrete.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            object[] parameters = constructor.GetParameters()
                .Select(p => p_arguments.FirstOrDefault(p.ParameterType.IsInstanceOfType) ?? _instances[p.ParameterType])
                .ToArray();
            _instances[p_contract] = constructor.Invoke(parameters);
        }
    }

    /// <summary>
    /// Bind&lt;T&gt;().To&lt;U&gt;().AsSingle().WithArguments(...).NonLazy(): one instance of U,
    /// built when NonLazy is called.
    /// </summary>
    public class BindStatement<T>
    {
        private readonly DiContainer _container;
        private Type _concrete = typeof(T);
        private object[] _arguments = Array.Empty<object>();

        public BindStatement(DiContainer p_container)
        {
            _container = p_container;
        }

        public BindStatement<T> To<TConcrete>() where TConcrete : T
        {
            _concrete = typeof(TConcrete);
            return this;
        }

        public BindStatement<T> AsSingle()
        {
            return this;
        }

        public BindStatement<T> WithArguments(params object[] p_arguments)
        {
            _arguments = p_arguments;
            return this;
        }

        public void NonLazy()
        {
            // Builds at once, so anything the constructor needs must be bound before this call;
            // Zenject builds non-lazy bindings after all installers have run, in any order.
            _container.Build(typeof(T), _concrete, _arguments);
        }
    }

    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        public DiContainer Container { get; set; }

        public abstract void InstallBindings();
    }
}

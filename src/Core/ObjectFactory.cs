/*
 * Keeps two maps keyed by interface: which concrete type to build and which instance is already
 * shared. Get fills the instance map lazily, and re-registering a type drops its cached instance.
 */
using System;
using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Maps interfaces to concrete types or instances. A type's instance is created on the first Get
	/// and then shared.
	/// </summary>
	public class ObjectFactory : IObjectFactory
	{
		private IDictionary<Type, Type> ConcreteTypes = new Dictionary<Type, Type>();
		private IDictionary<Type, object> Instances = new Dictionary<Type, object>();

		public void Register(Type interfaceType, Type concreteType)
		{
			ConcreteTypes[interfaceType] = concreteType;
			// Dropped so the next Get builds the newly mapped type rather than returning the old
			// instance.
			Instances.Remove(interfaceType);
		}

		public void Register<TInterface, TConcrete>(TConcrete instance)
			where TConcrete : class
			where TInterface : class
		{
			ConcreteTypes[typeof(TInterface)] = typeof(TConcrete);
			Instances[typeof(TInterface)] = instance;
		}

		public void Register<TInterface, TConcrete>()
			where TInterface : class
			where TConcrete : class
		{
			Register(typeof(TInterface), typeof(TConcrete));
		}

		public bool HasConcreteType(Type type)
		{
			return ConcreteTypes.ContainsKey(type);
		}

		public bool HasConcreteType<T>() where T : class
		{
			return HasConcreteType(typeof(T));
		}

		/// <summary>
		/// Sets only the instance, so HasConcreteType stays false for this interface.
		/// </summary>
		public void SetInstance<TInterface>(TInterface instance) where TInterface : class
		{
			Instances[typeof(TInterface)] = instance;
		}

		public T Get<T>() where T : class
		{
			object instance;
			if (!Instances.TryGetValue(typeof(T), out instance))
			{
				// When neither map holds T, the dictionary indexer throws KeyNotFoundException;
				// the concrete type needs a public parameterless constructor.
				instance = Activator.CreateInstance(ConcreteTypes[typeof(T)]);
				Instances[typeof(T)] = instance;
			}
			return (T)instance;
		}
	}
}

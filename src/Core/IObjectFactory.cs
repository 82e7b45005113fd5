/*
 * Maps interface types to concrete types or to ready-made instances. Callers register bindings,
 * can test for one with HasConcreteType, and then obtain objects with Get.
 */
using System;

namespace Core
{
	/// @brief Definition for lightweight object factories, which can internally manage dependencies
	/// between objects.
	public interface IObjectFactory
	{
        void Register(Type interfaceType, Type concreteType );
		
		/// <summary>
		/// Binds TInterface to an instance that has already been built, rather than to a type.
		/// </summary>
		void Register<TInterface, TConcrete>(TConcrete instance)
								where TConcrete : class
								where TInterface : class;
		
		void Register<TInterface, TConcrete>()
								where TInterface : class
								where TConcrete : class;
		
		bool HasConcreteType(Type type);

        bool HasConcreteType<T>()
                                where T : class;

        void SetInstance<TInterface>(TInterface instance)
                                where TInterface : class;

        T Get<T>() where T : class;
	}
}

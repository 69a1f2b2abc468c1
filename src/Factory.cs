/*
 * Creates IFactory<TInterface> objects in three ways: calling a supplied delegate, handing back
 * one stored instance, or invoking the parameterless constructor of a concrete type. Each public
 * helper throws an ArgumentException when TInterface is not an interface, before creating
 * anything. This matches the interface rule that Factories applies when registering. The nested
 * factories override Equals and GetHashCode so that Factories.HasSameFactories can compare
 * registrations.
 */
using System;
using System.Runtime.Serialization;
using Utilities;

namespace Lantedor.Media.Common
{
  public static class Factory
  {
    public static IFactory<TInterface> FromLambda<TConcreteType, TInterface>(Func<TConcreteType> builder)
      where TConcreteType : TInterface
    {
      // The constraint TConcreteType : TInterface lets the compiler check assignability, but
      // whether TInterface is an interface can only be tested at run time.
      if (!typeof(TInterface).IsInterface)
      {
        throw new ArgumentException("The type " + typeof(TInterface).GetFriendlyTypeFullName() + " must be an interface.");
      }
      return new FromLambdaFactory<TConcreteType, TInterface>(builder);
    }

    public static IFactory<TInterface> FromInstance<TInterface>(TInterface x)
    {
      if (!typeof(TInterface).IsInterface)
      {
        throw new ArgumentException("The type " + typeof(TInterface).GetFriendlyTypeFullName() + " must be an interface.");
      }
      return new SingleInstanceFactory<TInterface>(x);
    }

    public static IFactory<TInterface> New<TConcreteType, TInterface>() 
      where TConcreteType : TInterface, new()
    {
      if (!typeof(TInterface).IsInterface)
      {
        throw new ArgumentException("The type " + typeof(TInterface).GetFriendlyTypeFullName() + " must be an interface.");
      }
      return new NewFactory<TConcreteType, TInterface>();
    }

    sealed class FromLambdaFactory<TConcreteType, TInterface> : IFactory<TInterface> where TConcreteType : TInterface
    {
      readonly Func<TConcreteType> m_builder;

      public Type ConcreteType => typeof(TConcreteType);

      public FromLambdaFactory(Func<TConcreteType> builder)
      {
        Guard.ArgumentNotNull(builder, nameof(builder));
        m_builder = builder;
      }

      public TInterface Build()
      {
        // The delegate runs on every Build, so whether callers share an object depends on what the
        // delegate returns.
        return m_builder();
      }

      public override bool Equals(object obj)
      {
        // Two lambda factories are equal when their delegates compare equal, and delegates compare
        // by target and method.
        return obj is FromLambdaFactory<TConcreteType, TInterface> other && Equals(m_builder, other.m_builder);
      }

      public override int GetHashCode()
      {
        return m_builder.GetHashCode();
      }
    }

    [DataContract]
    sealed class NewFactory<TConcreteType, TInterface> : IFactory<TInterface> where TConcreteType : TInterface, new()
    {
      public Type ConcreteType => typeof(TConcreteType);

      public TInterface Build()
      {
        return new TConcreteType();
      }

      public override bool Equals(object obj)
      {
        // Any two NewFactory objects with the same type arguments are equal. The factory holds no
        // state, and Build always constructs the same concrete type.
        return obj is NewFactory<TConcreteType,TInterface>;
      }

      public override int GetHashCode()
      {
        return ConcreteType.GetHashCode();
      }
    }

    [DataContract]
    sealed class SingleInstanceFactory<T> : IFactory<T>
    {
      [DataMember]
      readonly T m_x;

      public Type ConcreteType => m_x.GetType();

      public SingleInstanceFactory(T x)
      {
        m_x = x;
      }

      public T Build()
      {
        // Every Build returns the same stored object, so all callers share it.
        return m_x;
      }

      public override bool Equals(object obj)
      {
        return obj is SingleInstanceFactory<T> other && Equals(m_x, other.m_x);
      }

      public override int GetHashCode()
      {
        return ConcreteType.GetHashCode();
      }
    }
  }
}

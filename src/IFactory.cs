/*
 * Covariant factory contract: Build creates a T, and ConcreteType reports a Type.
 */
using System;

namespace Lantedor.Media.Common
{
    public interface IFactoryBase
    {
        Type ConcreteType { get; }
    }

    public interface IFactory<out T> : IFactoryBase
    {
        T Build();
    }
}

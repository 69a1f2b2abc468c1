using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using Lantedor.Diagnostics.Logging;
using Utilities;

namespace Lantedor.Media.Common
{
  /// <summary>
  /// Factory Dictionary.
  /// This class resolve the concrete classes
  /// when we call the Factories.build
  /// </summary>
  [DataContract]
  public class Factories : IFactories
  {
    /// <summary>
    /// Keyed by Type.ToString() rather than Type so the map serializes as strings; two types with
    /// the same display name would share one entry.
    /// </summary>
    [DataMember]
    readonly Dictionary<string, IFactoryBase> m_dictionary;

    public Factories()
    {
      m_dictionary = new Dictionary<string, IFactoryBase>();
    }

    public Factories(Factories factories)
    {
      // Copies the entries only; the factory objects themselves are shared with the source.
      m_dictionary = new Dictionary<string, IFactoryBase>(factories.m_dictionary);
    }

    /// <summary>
    /// Build the T(IFormat, IMediaSelector, IImageSelector,
    ///   IResourceAllocation, ICore) type of Dictionary.
    /// </summary>
    /// <typeparam name="T">The Type of Dictionary.</typeparam>
    /// <returns>Return the concrete class.</returns>
    public T Build<T>()
    {
      // A stored null factory is treated the same as a missing one.
      if (!m_dictionary.TryGetValue(typeof(T).ToString(), out IFactoryBase factory) || factory == null)
      {
        var text = "Factory for " + typeof(T).GetFriendlyTypeFullName() + " is not set.";
        GlobalLogManager.GetClassLogger(typeof(Factories)).Warning?.Trace(text);
        throw new FactoryNotSetException(text);
      }

      // The cast holds because Set and Overwrite only accept IFactory<T> under typeof(T)'s key.
      return ((IFactory<T>)factory).Build();
    }
    /// <summary>
    /// Set the concrete classes to the Dictionary of the T(IFormat, IMediaSelector,
    /// IImageSelector, IResourceAllocation, ICore) type.
    /// </summary>
    /// <typeparam name="T">The Dictionary type.</typeparam>
    /// <param name="factory">The Factory instance.</param>
    public void Set<T>(IFactory<T> factory)
    {
      Set(typeof(T), factory);
    }

    internal void Set(Type type, IFactoryBase factory)
    {
      Guard.ArgumentNotNull(factory, nameof(factory));
      // Checked before the duplicate test, so an invalid type fails with ArgumentException even
      // when already registered.
      GuardValidFactory(type);

      // Replacing a registration must be explicit through Overwrite; a second Set throws.
      if (m_dictionary.ContainsKey(type.ToString()))
      {
        var text = "Factory for " + type.GetFriendlyTypeFullName() +
                   " is already set. To overwrite it, explicitly call Overwrite";
        GlobalLogManager.GetClassLogger(typeof(Factories)).Warning?.Trace(text);
        throw new FactoryAlreadySetException(text);
      }

      m_dictionary[type.ToString()] = factory;
    }

    /// <summary>
    /// Set the concrete class to the Dictionary of the T(IFormat, IMediaSelector,
    /// IImageSelector, IResourceAllocation, ICore) type.
    /// </summary>
    /// <typeparam name="T">The Dictionary type.</typeparam>
    /// <param name="factory">The Factory instance.</param>
    public void Overwrite<T>(IFactory<T> factory)
    {
      Guard.ArgumentNotNull(factory, nameof(factory));
      GuardValidFactory(typeof(T));
      m_dictionary[typeof(T).ToString()] = factory;
    }

    public bool HasSameFactories(IFactories defaultFactories)
    {
      if (!(defaultFactories is Factories factories))
        return false;

      // Equal counts plus every key matching with equal factories means both maps hold the same
      // set.
      if (m_dictionary.Count != factories.m_dictionary.Count)
        return false;

      foreach (var kvp in m_dictionary)
      {
        if (!factories.m_dictionary.TryGetValue(kvp.Key, out var defaultFactory))
          return false;

        if (!kvp.Value.Equals(defaultFactory))
          return false;
      }

      return true;
    }

    protected void FillFrom(IFactories factories, bool overwrite)
    {
      if (!(factories is Factories factoriesImpl))
        throw new System.InvalidOperationException("Can't fill from another implementation of Factories, for now");

      // With overwrite, incoming entries replace existing ones; without it, existing registrations
      // win.
      if (overwrite)
      {
        foreach (var kvp in factoriesImpl.m_dictionary)
        {
          m_dictionary[kvp.Key] = kvp.Value;
        }
      }
      else
      {
        foreach (var kvp in factoriesImpl.m_dictionary)
        {
          if (!m_dictionary.ContainsKey(kvp.Key))
          {
            m_dictionary.Add(kvp.Key, kvp.Value);
          }
        }
      }
    }

    static void GuardValidFactory(Type type)
    {
      // A factory may hand out one shared instance, so a disposable product would have no single
      // owner to dispose it.
      if (typeof(IDisposable).IsAssignableFrom(type))
      {
        throw new ArgumentException($"Factories must not be disposable, but {type} is.");
      }

      if (!type.IsInterface)
      {
        throw new ArgumentException("The type " + type.GetFriendlyTypeFullName() + " must be an interface.");
      }
    }

    /// <summary>
    /// Calls vanish from non-DEBUG builds; the result is only for inspection in a debugger.
    /// </summary>
    [Conditional("DEBUG")]
    public void CheckDataContractsDebug()
    {
      // ReSharper disable once UnusedVariable
      var brokenSerialization = m_dictionary
        .Where(kvp => !kvp.Value.GetType().GetCustomAttributes(typeof(DataContractAttribute), true).Any())
        .Select(kvp => kvp.Key + "/" + kvp.Value.ConcreteType.FullName)
        .ToList()
        .Count;
    }

    public override string ToString()
    {
      return $"{GetType().Name}\r\n - " +
             m_dictionary.Select(kvp => kvp.Key + " -> " + kvp.Value.ConcreteType.Name).StringJoin("\r\n - ");
    }
  }
}

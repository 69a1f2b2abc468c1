using System;

namespace Lantedor.Media.Common
{
  // Purpose: The Exception of a factory not setted.
  //
  public class FactoryNotSetException : Exception
  {
    /// <summary>
    /// Thrown by Factories.Build when no factory, or a null one, is stored for the type.
    /// </summary>
    public FactoryNotSetException(string text)
      : base(text)
    {
    }
  }

  // Purpose: The Exception of a factory already setted.
  //
  public class FactoryAlreadySetException : Exception
  {
    public FactoryAlreadySetException(string text)
      : base(text)
    {
    }
  }
}

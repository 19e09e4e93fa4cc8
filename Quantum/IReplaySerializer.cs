/*
 * Contract for loading typed objects from text, bytes or streams and saving objects to streams.
 */
using System;
using System.IO;

namespace Quantum {
  public interface IReplaySerializer {
    T LoadFrom<T>(String text);
    T LoadFrom<T>(Byte[] buffer);
    T LoadFrom<T>(Stream stream);

    void SaveTo(object obj, Stream stream);
  }
}

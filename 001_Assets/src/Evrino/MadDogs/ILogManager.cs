/*
 * Returns an ILog for a given type, which acts as the logger's owner.
 */
using System;

namespace Evrino.MadDogs
{
    public interface ILogManager
    {
        ILog GetLogger(Type loggerType);
    }
}

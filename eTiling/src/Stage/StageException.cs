/*
 * Exception for stage errors that carries only a message.
 */
using System;

namespace eTiling.Stage
{
    class StageException : Exception
    {
        public StageException(string message) : base(message)
        {

        }
    }
}

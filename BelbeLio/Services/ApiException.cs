/*
 * Exception type with a single parameterless constructor, so instances carry only the default
 * message.
 */
using System;

namespace BelbeLio.Services
{
    class ApiException : Exception
    {
        public ApiException():base()
        {

        }
    }
}

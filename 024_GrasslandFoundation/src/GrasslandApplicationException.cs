using System;

namespace Grassland.Foundation
{
    /// <summary>
    /// This is the base class of all exceptions that you would like to throw from the buslayer
    /// This exception handling system was taken from the patterns and practices guide
    /// and chosen because of its simplicitiy and plethora of configuraiton options.  
    /// </summary>
    public class GrasslandApplicationException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GrasslandApplicationException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public GrasslandApplicationException(String message) : base(message){}
      
    }
}

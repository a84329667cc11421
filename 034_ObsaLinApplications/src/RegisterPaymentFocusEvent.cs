/*
 * Defines a Prism aggregator event that carries a single string payload.
 */
using Microsoft.Practices.Prism.Events;

namespace ObsaLin.Applications
{    
    public class RegisterPaymentFocusEvent : CompositePresentationEvent<string>
    {
        public RegisterPaymentFocusEvent()
        {

        }
        
    }
}

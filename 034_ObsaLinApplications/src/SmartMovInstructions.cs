/*
 * Supplies fixed on-screen instruction prompts for keypad-driven screens, each as a static
 * read-only property that returns a string literal. The prompts carry inline markup, with <Bold>
 * around key names and <LineBreak/> between lines, which whatever displays them must interpret. No
 * state is shared, and the properties can be read in any order.
 */
using ObsaLin.Common;
using System.Linq;

namespace ObsaLin.Applications
{
    public class SmartMovInstructions
    {
        /// <summary>
        /// Each getter returns the same literal on every call, so callers may read these freely
        /// from any screen.
        /// </summary>
        public static string ProductionSelection { get { return "Press <Bold>5</Bold> or <Bold>2</Bold> to select product. <LineBreak/>Press <Bold>+</Bold> to search"; } }  
        public static string UpDownProductSelection { get { return "Press <Bold>Enter</Bold> to add into cart."; } }
       public static string ItemSelection { get { return "Press <Bold>4</Bold> or <Bold>1</Bold> to select items in cart.<LineBreak/>Press <Bold>0</Bold> to Pay. Press <Bold>.</Bold> to clear items."; } }  
        public static string UpDownItemSelection { get {return "Press <Bold>9</Bold> to remove item from cart. Press <Bold>*</Bold> to update quantity. <LineBreak/>Press <Bold>7</Bold> to hold and press multiple time to retrieve back.";  } }  
        public static string PendingQuantityInput { get { return "Press <Bold>/</Bold> to go back.<LineBreak/>Please type in quantity:";  } }  
        public static string PaymentInput { get { return "Press <Bold>.</Bold> for 00, <Bold>-</Bold> for backspace, Press <Bold>+</Bold> for next input.";  } }  
        public static string SearchInput { get { return "Press <Bold>Enter</Bold> to finish search. Press <Bold>/</Bold> to go back. <Bold>-</Bold> for backspace" ;  } }   
        public static string LayoutOrderPointSelection { get { return "Press <Bold>Number</Bold>. Press <Bold>OK</Bold> to select. <Bold>-</Bold> for backspace" ; } }   
        public static string UnlockKey { get { return "Key in <Bold>Number</Bold> then <Bold>Enter</Bold> to Unlock Cash Drawer." ; } } 
        /// <summary>
        /// These three prompts carry no markup tags, unlike the key-hint prompts above, so they
        /// show as plain text.
        /// </summary>
        public static string SwitchOrderPoint { get { return "Select Point to be switched" ; } } 
        public static string CloseOrderPoint { get { return "Select Point to be closed" ; } } 
        public static string SwitchToOrderPoint { get { return "Select Point switching to" ; } } 


    }
}

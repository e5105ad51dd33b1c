using System.Collections.Generic;
using EVROLIN;
using EVROLIN.GPE;

namespace GameUI
{
    /// <summary>
    /// The fire the campfire popup is opened at, and the heroes waiting there to be recruited.
    /// </summary>
    public class CampFirePopupPopupParameters : PopupParameters
    {
        public CampFire campFire;
        public List<Hero> heroesWaitingAtCampFire = new List<Hero>();
    }
}

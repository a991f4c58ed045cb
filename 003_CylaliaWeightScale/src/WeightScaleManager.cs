/*
 * Keeps a list of available scales, one selected scale, and a list of WeightReaded handlers that
 * follow the selection. Callers fill WeightScales, register handlers with AddEvent, then call
 * ChangeWeightScale with a component id. Handlers added before any scale is selected are stored
 * and attached once one is chosen. Switching scales disposes the old one and moves every stored
 * handler to the new one, so subscribers need not resubscribe. Ids are compared case-insensitively
 * under the current culture.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cylalia.WeightScale
{
    using CylaLia.ProcessForce.WeightScaleBase;
    /// <summary>
    /// Retrieve neccessary instances regarding weight scale devices
    /// </summary>
    public class WeightScaleManager
    {
        private WeightScale _selectedWeightScale;

        private List<WeightScale> _weightScales;
        private Logger logger = LogManager.GetCurrentClassLogger();

        public WeightScaleManager()
        {
            WeightScales = new List<WeightScale>();
        }

        public WeightScale SelectedWeightScale
        {
            get { return _selectedWeightScale; }
            private set { _selectedWeightScale = value; }
        }

        public List<WeightScale> WeightScales
        {
            get { return _weightScales; }
            set { _weightScales = value; }
        }

        /// <summary>
        /// Holds the registered handlers and outlives any one selected scale; Contains uses
        /// delegate equality, so the same method on the same target counts as a duplicate.
        /// </summary>
        private List<WeightReaded> events = new List<WeightReaded>();

        /// <summary>
        /// With nothing selected and a known id, the scale is selected, configured and given the
        /// stored handlers. With the same id already selected, only the settings change, and a
        /// different known id swaps the scales. An unknown id throws after logging and leaves the
        /// selection unchanged.
        /// </summary>
        public void ChangeWeightScale(string uniqueID, CustomWeightScaleSettings settings)
        {
            //first initialization
            if (SelectedWeightScale == null && IsWeightScaleExist(uniqueID))
            {
                SelectedWeightScale = GetWeightScale(uniqueID);
                SelectedWeightScale.ChangeSettings(settings);
                InitScaleEvent();
            }
            else
            {
                if (SelectedWeightScale != null)
                {
                    if (SelectedWeightScale.WeightScaleInfoAttribute.ComponentUniqueIUD
                        .Equals(uniqueID, StringComparison.CurrentCultureIgnoreCase))
                    {
                        SelectedWeightScale.ChangeSettings(settings);
                    }
                    else
                    {
                        if (IsWeightScaleExist(uniqueID))
                        {
                            // ClearScaleEvents must run while SelectedWeightScale still points at
                            // the old scale, and InitScaleEvent only after it points at the new
                            // one.
                            WeightScale updatedWeightScale = GetWeightScale(uniqueID);
                            SelectedWeightScale.Dispose();
                            ClearScaleEvents();
                            SelectedWeightScale = updatedWeightScale;
                            InitScaleEvent();
                            SelectedWeightScale.ChangeSettings(settings);
                        }
                        else
                        {
                            logger.Error("Null weight scale");
                            throw new Exception("Null weight scale");
                        }
                    }
                }
                else
                {
                    logger.Error("Null weight scale");
                    throw new Exception("null weight scale");
                }
            }
        }

        /// <summary>
        /// Check if weight scale exist in list
        /// </summary>
        public bool IsWeightScaleExist(string uniqueID)
        {
            // A null list throws instead of returning false.
            if (WeightScales != null)
                return WeightScales.Any(p => p.WeightScaleInfoAttribute.ComponentUniqueIUD
                    .Equals(uniqueID, StringComparison.CurrentCultureIgnoreCase));
            logger.Error("Null weight scale");
            throw new Exception("null weight scale");
        }

        /// <summary>
        /// First throws InvalidOperationException when no id matches, which is why
        /// ChangeWeightScale checks IsWeightScaleExist beforehand; with duplicate ids, the earliest
        /// in the list wins.
        /// </summary>
        public WeightScale GetWeightScale(string uniqueID)
        {
            if (WeightScales != null)
                return WeightScales.First(p => p.WeightScaleInfoAttribute.ComponentUniqueIUD
                    .Equals(uniqueID, StringComparison.CurrentCultureIgnoreCase));
            logger.Error("Null weight scale");
            throw new Exception("null weight scale");
        }

        /// <summary>
        /// Init weightScale Events after choosing scale
        /// </summary>
        private void InitScaleEvent()
        {
            foreach (WeightReaded weightReaded in events)
            {
                SelectedWeightScale.DataReaded +=
                    weightReaded; //assign events to updated weight scale (on scale data readed)
            }
        }

        /// <summary>
        /// Add custome Event for OnGetWeightValue  of WeightScale
        /// </summary>
        public void AddEvent(WeightReaded @event)
        {
            // With a scale selected, the handler is attached at once; otherwise it is only stored,
            // and InitScaleEvent attaches it later. A handler already in the list throws in both
            // cases.
            if (SelectedWeightScale != null && !events.Contains(@event))
            {
                SelectedWeightScale.DataReaded += @event;
                events.Add(@event);
            }
            else
            {
                if (!events.Contains(@event))
                {
                    events.Add(@event);
                }
                else
                {
                    logger.Error("Event already exist");
                    throw new Exception("Event already exist");
                }
            }
        }

        /// <summary>
        /// Remove custom event 
        /// </summary>
        public void RemoveEvent(WeightReaded @event)
        {
            // Removing a handler that was never added throws; otherwise it is detached from the
            // selected scale, if any, and dropped from the list.
            if (SelectedWeightScale != null && events.Contains(@event))
            {
                SelectedWeightScale.DataReaded -= @event;
                events.Remove(@event);
            }
            else
            {
                if (events.Contains(@event))
                    events.Remove(@event);
                else
                {
                    logger.Error("Event isn't exist");
                    throw new Exception("Event isn't exist");
                }
            }
        }

        /// <summary>
        /// Remove all Events for OnGetWeightValue  of WeightScale
        /// </summary>
        public void RemoveAllEvents()
        {
            // With no scale selected or an empty list, this only clears the stored handlers and
            // does not throw.
            if (SelectedWeightScale != null)
            {
                foreach (WeightReaded @event in events)
                {
                    SelectedWeightScale.DataReaded -= @event;
                }
            }
            events.Clear();
        }

        /// <summary>
        /// Remove all assign event when scale is going to disposed
        /// </summary>
        private void ClearScaleEvents()
        {
            // Requires SelectedWeightScale to be non-null. The list is kept, so the same handlers
            // can be attached to the next scale.
            foreach (WeightReaded weightReaded in events)
            {
                SelectedWeightScale.DataReaded -= weightReaded; //Clear Event of WeightScale
            }
        }
    }
}

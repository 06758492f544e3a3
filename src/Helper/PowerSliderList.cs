/*
 * Keeps four power slider entries that can be read by index or enumerated, plus two extra entries
 * that are created when first read. Positions 0 and 1 hold entries with no properties set. The
 * saver and battery entries are not in the list, so enumeration never returns them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GARVERA.UnitInfo.Helper
{
    public class PowerSliderList : IEnumerable<PowerSlider>
    {
        /// <summary>
        /// The setter replaces the entry at the index, so positions such as 2 and 3 stay.
        /// </summary>
        public PowerSlider this[int index] { get { return _PowerSlider[index]; }set { _PowerSlider[index] = value; } }
        /// <summary>
        /// Only the constructor adds entries, so an index outside 0 to 3 throws.
        /// </summary>
        private readonly List<PowerSlider> _PowerSlider = new List<PowerSlider>();

        private PowerSlider _BetterSaver = null;
        private PowerSlider _BetterBattery = null;


        public PowerSliderList()
        {
            _PowerSlider.Add(new PowerSlider());
            _PowerSlider.Add(new PowerSlider());
            _PowerSlider.Add(new PowerSlider() { Name = "Better Performance", Guid = new Guid("381B4222-F694-41F0-9685-FF5BB260DF2E") });                      //2
            _PowerSlider.Add(new PowerSlider() { Name = "Best Performance", Guid = new Guid("DED574B5-45A0-4F42-8737-46345C09C238") });                         //3
        }

        /// <summary>
        /// Built on the first read and reused after that, per instance.
        /// </summary>
        public PowerSlider BetterSaver { get { if (_BetterSaver == null)_BetterSaver = new PowerSlider() { Name = "Better Saver", Guid = new Guid("99999999-9999-9999-9999-999999999999") }; return _BetterSaver; } }
        public PowerSlider BetterBattery { get { if (_BetterBattery == null)_BetterBattery = new PowerSlider() { Name = "Better Battery", Guid = new Guid("961CC777-2547-4F9D-8174-7D86181b8A7A") }; return _BetterBattery; } }

        /// <summary>
        /// Builds a new list on every read, so indexer changes on one result never show in another.
        /// </summary>
        public static PowerSliderList Default { get { return new PowerSliderList(); } }



        /// <summary>
        /// Returns the four list entries in index order.
        /// </summary>
        public IEnumerator<PowerSlider> GetEnumerator()
        {
            return _PowerSlider.GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

/*
 * Holds one call record from a phone specification: date, number, call type, duration, price and
 * invoice. It also derives year, month, a per-call fee, a price chosen by call type and billed
 * minutes. The stored values are plain field accessors, while the derived ones are computed from
 * the stored date, type and duration on each read.
 */
using System;

namespace Dravilor.Specification.Converter
{
    class ImportClass
    {
        #region Fields
        DateTime _dato;
        string _nummer;
        string _type;
        TimeSpan _varighed;
        decimal _pris; 
        #endregion

        #region Properties
        public DateTime Dato
        {
            get
            {
                return _dato;
            }
            set
            {
                _dato = value;
            }
        }

        public string Nummer
        {
            get
            {
                return _nummer;
            }
            set
            {
                _nummer = value;
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public TimeSpan Varighed
        {
            get
            {
                return _varighed;
            }
            set
            {
                _varighed = value;
            }
        }

        public decimal Pris
        {
            get
            {
                return _pris;
            }
            set
            {
                _pris = value;
            }
        }

        string faktura;
        public string Faktura
        {
            get
            {
                return faktura;
            }
            set
            {
                faktura = value;
            }
        }
        
        #endregion

        

        public int Year
        {
            get
            {
                return _dato.Year;
            }
        }

        public int Month
        {
            get
            {
                return _dato.Month;
            }
        }

        public decimal CallFee
        {
            get
            {
                // A constant fee, the same for every record whatever its type.
                return 0.25m;
            }
        }
        /// <summary>
        /// Backing value rewritten on every CallPrice read; it keeps only the last computed result.
        /// </summary>
        decimal _callPrice;
        public decimal CallPrice
        {
            // Type is lowercased before matching, so "Mobil" and "MOBIL" both give 0.99. Any type
            // not listed yields decimal.MinValue instead of a price.
            get
            {
                // 70-numre
                // FASTNET
                // MOBIL
                // Opkaldsforsøg
                switch (_type.ToLower())
                {
                    case "70-numre":
                        _callPrice = 0.20m;
                    break;
                    case "fastnet":
                        _callPrice = 0.20m;
                    break;
                    case "mobil":
                        _callPrice = 0.99m;
                    break;
                    case "opkaldsforsøg":
                        _callPrice = 0.20m;
                    break;
                    default:
                        _callPrice = decimal.MinValue;
                        break;
                }
                return _callPrice;
            }
        }

        public int Minutter
        {
            get
            {
                // Counts whole hours and minutes, drops seconds and adds one. For 00:01:23 this
                // gives 0*60 + 1 + 1 = 2, and for exactly 00:02:00 it gives 3. TimeSpan.Hours
                // excludes whole days, so days in the duration add nothing.
                return (_varighed.Hours * 60) + _varighed.Minutes + 1;
            }
        }
    }
}

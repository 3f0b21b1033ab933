using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Code.Predictive;
using Utility.Helpers;

namespace Shared
{
    public static partial class FastMathPredictive
    {
        /// <summary>
        /// Turns a formula's function and its parameters into the indicator's output series, one
        /// series per indicator line. A bar field name (Close, PHigh, ...) gives that field's
        /// values. The parameters follow the called method's own parameter order; bars and
        /// futureBars are passed where the method takes them. An unknown function throws
        /// UnknownFormulaException.
        /// </summary>
        private static float[][] Evaluate(
            bool everydayTrading,
            IList<IBar> bars,
            IList<IBar> futureBars,
            string function,
            string[] p,
            IEnumerable<(string field, float value)> constantValues,
            CalcOptions options)
        {
            options = options ?? CalcOptions.Default;
            int I(int idx) => ToInt32(p[idx]);
            float F(int idx) => ToSingle(p[idx]);
            bool B(int idx) => ParamToBool(p, idx);
            BarField Field(int idx) => BarHelper.GetBarField(p[idx], options);
            MovingAverageType MaType(int idx) => FastMathHelper.StringToMovingAverageType(p[idx]);

            var barField = BarHelper.GetBarField(function, options);
            if (barField != BarField.None)
            {
                return new[] { BarFieldToArray(bars, barField) };
            }

            float[][] v = new float[8][];
            switch (function)
            {
                // basic functions
                case "MovAvg":
                    v[0] = PMovingAverage(bars, Field(0), I(1), MaType(2), options);
                    break;
                case "VolPrcAvg":
                    v[0] = VolumePrcAvg(bars, I(0));
                    break;
                case "PAdjust":
                    PAdjust(bars, Field(0), p[1], I(2), out v[0], out v[1]);
                    break;
                case "Difference":
                    DiffBarField(bars, Field(0), Field(1), out v[0]);
                    break;

                // Schwager
                case "SchTrendW":
                    Schwager.TrendW(bars, I(0), B(1), B(2), B(3), out v[0], out v[1], out v[2], out v[3]);
                    break;
                case "SchOBOS":
                    Schwager.OBOS(bars, I(0), B(1), B(2), B(3), out v[0], out v[1], out v[2], out v[3]);
                    break;
                case "SchDB":
                    (v[0], v[1], v[2], v[3]) = Schwager.DB(bars, I(0), B(1), B(2), B(3));
                    break;
                case "SchTWLTDiff":
                    Schwager.TWLTDiff(bars, I(0), B(1), B(2), B(3), B(4), out v[0], out v[1], out v[2]);
                    break;
                case "SchIndex":
                    v[0] = Schwager.CombinedIndex(bars, I(0), I(1));
                    break;

                // Booker
                case "Knoxville":
                    Booker.Knoxville(bars, out v);
                    break;
                case "RedHopper":
                    v[0] = Booker.RedHopper(bars);
                    break;

                // Vince
                case "RVTimeOsc":
                    (v[0], v[1], v[2]) = Vince.TimeOsc(bars, I(0), options.ExtraData as float[][]);
                    break;
                case "RVPriceOsc":
                    (v[0], v[1], v[2]) = Vince.PriceOsc(bars, I(0), constantValues);
                    break;
                case "RVVolBarRules":
                    v[0] = Vince.VolumeBarRules(bars, I(0));
                    break;
                case "RVRedCompression":
                    v[0] = Vince.RedCompression(bars, I(0));
                    break;
                case "RVFF":
                    (v[0], v[1], v[2]) = Vince.ForwardFeedback(bars, futureBars, F(0));
                    break;
                case "RVCycle":
                    {
                        // The caller reads the dominant lag index and its weight from series 2,
                        // and RVTimeOsc the cycle length (two bars per lag step) from series 4.
                        var cycle = Vince.CycleDetermination(bars, futureBars, I(0));
                        (v[0], v[1], v[2], v[3]) = (cycle.P, cycle.Pcdline, cycle.Scdline, cycle.S);
                        v[4] = new[] { (cycle.Scdline[0] + 1) * 2 };
                    }
                    break;

                // Pivots
                case "Pivots":
                    (v[0], v[1], v[2], v[3], v[4], v[5], v[6]) =
                        Pivot.Pivots(bars, futureBars, p[0].ParseEnum<PivotRange>(), p[1].ParseEnum<PivotType>(), B(2), everydayTrading);
                    break;
                case "PFibRet":
                    (v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7]) =
                        Pivot.PFibRet(bars, futureBars, B(0), p[1].ParseEnum<FibonacciPeriod>(), everydayTrading);
                    break;

                // Person
                case "JPOBVCross":
                    (v[0], v[1], v[2], v[3], v[4]) = Person.OBVCrossover(bars, I(0), I(1));
                    break;
                case "JPLCC":
                    Person.LastConditionalChange(bars, out v[0], out v[1]);
                    break;

                // TradeShark
                case "NeuralStrength":
                    v[0] = TradeShark.NeuralStrength(bars);
                    break;
                case "NeuralStrengthPct":
                    v[0] = TradeShark.NeuralStrengthPct(bars);
                    break;
                case "PTrendShort":
                    v[0] = TradeShark.PTrendShort(bars);
                    break;
                case "PTrendShortVP":
                    v[0] = TradeShark.PTrendShortVP(bars, options);
                    break;
                case "PTrendMedium":
                    v[0] = TradeShark.PTrendMedium(bars);
                    break;
                case "PTrendMediumX":
                    v[0] = TradeShark.PTrendMediumX(bars);
                    break;
                case "PTrendMediumVP":
                    v[0] = TradeShark.PTrendMediumVP(bars, options);
                    break;
                case "PTrendLong":
                    v[0] = TradeShark.PTrendLong(bars);
                    break;
                case "PTrendLongX":
                    v[0] = TradeShark.PTrendLongX(bars);
                    break;
                case "PTrendLongVP":
                    v[0] = TradeShark.PTrendLongVP(bars, options);
                    break;
                case "PTCrossShort":
                    v[0] = TradeShark.PTCrossShort(bars);
                    break;
                case "PTCrossShortVP":
                    v[0] = TradeShark.PTCrossShortVP(bars);
                    break;
                case "PTCrossMedium":
                    v[0] = TradeShark.PTCrossMedium(bars);
                    break;
                case "PTCrossMediumVP":
                    v[0] = TradeShark.PTCrossMediumVP(bars);
                    break;
                case "PTCrossLong":
                    v[0] = TradeShark.PTCrossLong(bars);
                    break;
                case "PTCrossLongVP":
                    v[0] = TradeShark.PTCrossLongVP(bars);
                    break;
                case "PRange":
                    (v[0], v[1]) = TradeShark.PRange(bars);
                    break;

                // TraderGPS
                case "Mariner":
                    v[0] = TraderGPS.CalculateMariner(bars, I(0));
                    break;
                case "Nautilus":
                    TraderGPS.CalculateNautilus(bars, I(0), I(1), I(2), out v[0], out v[1]);
                    break;
                case "Lighthouse":
                    TraderGPS.CalculateLighthouse(bars, I(0), I(1), I(2), out v[0], out v[1], out v[2], out v[3]);
                    break;
                case "Handyman":
                    TraderGPS.CalculateHandyman(bars, I(0), I(1), out v[0], out v[1]);
                    break;

                // Williams
                case "WILAD":
                    v[0] = Williams.AD(bars);
                    break;
                case "WilPR":
                    v[0] = Williams.PR(bars, I(0));
                    break;
                case "PSI":
                    (v[0], v[1], v[2], v[3], v[4], v[5]) = Williams.PSI(bars, I(0), I(1), constantValues);
                    break;
                case "EMAI":
                    (v[0], v[1]) = Williams.EMAI(bars, I(0));
                    break;
                case "WilUOsc":
                    v[0] = Williams.UltimateOscillator(bars, I(0), I(1), I(2));
                    break;
                case "POIV":
                    v[0] = Williams.POIV(bars);
                    break;
                case "WilTrend":
                    (v[0], v[1], v[2]) = Williams.WilTrend(bars, I(0));
                    break;
                case "WilStop":
                    v[0] = Williams.WilStop(bars);
                    break;
                case "WilVixFix":
                    v[0] = Williams.VixFix(bars);
                    break;
                case "WilProGoPublic":
                    v[0] = Williams.ProGoPublic(bars, I(0));
                    break;
                case "WilProGoProf":
                    v[0] = Williams.ProGoProf(bars, I(0));
                    break;
                case "WilCOTProxy1":
                    v[0] = Williams.COTProxy1(bars, I(0));
                    break;
                case "WilCOTProxy":
                case "LW_COTProxy":
                    v[0] = Williams.COTProxy(bars, I(0));
                    break;
                case "WilBlastOff":
                    v[0] = Williams.BlastOff(bars);
                    break;
                case "TargetShooter":
                    (v[0], v[1], v[2], v[3], v[4]) = Williams.TurningPoints(bars, constantValues);
                    break;
                case "WilForecast":
                    v[0] = Williams.CycleForecast(bars, futureBars);
                    break;
                case "WilMomentum":
                    Williams.WilMomentum(bars, out v[0], out v[1]);
                    break;

                // Industry
                case "AvgTrueRange":
                    (v[0], v[1]) = Industry.AverageTrueRangeEMA(bars, I(0));
                    break;
                case "BOL":
                    Industry.BollingerBands(bars, I(0), F(1), out v[0], out v[1], out v[2], out v[3], out v[4], out v[5]);
                    break;
                case "Aroon":
                    Industry.Aroon(bars, I(0), out v[0], out v[1]);
                    break;
                case "AroonOsc":
                    v[0] = Industry.AroonOscillator(bars, I(0));
                    break;
                case "CHVOL":
                    v[0] = Industry.ChaikinVolatility(bars, I(0));
                    break;
                case "DMS":
                    Industry.DirectionalMovementSystem(bars, I(0), out v[0], out v[1], out v[2], out v[3]);
                    break;
                case IndicatorAbbreviations.ADX:
                    Industry.AverageDirectionalIndex(bars, constantValues, I(0), out v[0], out v[1], out v[2]);
                    break;
                case "MACD":
                    (v[0], v[1], v[2], v[3]) = Industry.MACD(bars, Field(0), I(1), I(2), I(3), options);
                    break;
                case "RSI":
                    (v[0], v[1], v[2], v[3]) = Industry.RelativeStrengthIndexVP(bars, I(0), constantValues, options);
                    break;
                case "RWI":
                    (v[0], v[1], v[2], v[3]) = Industry.RandomWalkIndex(bars, I(0), I(1));
                    break;
                case "Stochastic":
                    (v[0], v[1], v[2], v[3], v[4]) = Industry.Stochastic(bars, I(0), I(1), I(2), MaType(3), options, constantValues);
                    break;
                case "TSI":
                    (v[0], v[1], v[2]) = Industry.TrueStrengthIndex(bars, Field(0), I(1), I(2), I(3), options);
                    break;
                case OBV_INDICATOR:
                    v[0] = Industry.OnBalanceVolume(bars);
                    break;
                case "PercentR":
                    (v[0], v[1], v[2], v[3], v[4], v[5], v[6]) = Industry.PercentR(bars, I(0), constantValues, options);
                    break;
                case "MFI":
                    (v[0], v[1], v[2], v[3], v[4]) = Industry.MoneyFlowIndex(bars, I(0), I(1), constantValues);
                    break;

                // Swing
                case "SwingHighs":
                    Swing.CalculateSwingHighs(bars, futureBars, out v[0], out v[1], out v[2], out v[3]);
                    break;
                case "SwingLows":
                    Swing.CalculateSwingLows(bars, futureBars, out v[0], out v[1], out v[2], out v[3]);
                    break;

                // various
                case PITPRICE_FORMULA:
                    VariousIndicators.PointInTimeOpenPrice(bars, futureBars, options.ExtraData as IList<IBar>, p[0].ParseEnum<StartsAt>(), out v[0]);
                    break;
                case HIGHLOW52_FORMULA:
                    VariousIndicators.HighLowForPreviousWeeks(bars, futureBars, I(0), out v[0], out v[1], out v[2], out v[3]);
                    break;
                case VERIFIED_SEASONAL_INDICATOR:
                    VariousIndicators.VerifiedSeasonal(bars, futureBars, p[0].ParseEnum<SeasonLengthUnit>(), I(1), I(2), I(3), I(4), p[5].ParseEnum<SeasonLengthUnit>(), out v[0], out v[1], out v[2]);
                    break;
                case IndicatorAbbreviations.TTMSqueeze:
                    VariousIndicators.TTMSqueeze(bars, futureBars, I(0), out v[0], out v[1], out v[2], out v[3], out v[4], options.LastOnly);
                    break;
                case "LRSI":
                    VariousIndicators.LaguerreRSI(bars, I(0), constantValues, out v[0], out v[1], out v[2], out v[3], out v[4], out v[5]);
                    break;
                case "Keltner":
                    VariousIndicators.Keltner(bars, futureBars, I(0), F(1), out v[0], out v[1], out v[2], out v[3], out v[4], out v[5]);
                    break;
                case "AnchoredVWAP":
                    (v[0], v[1], v[2], v[3], v[4]) = VariousIndicators.AnchoredVWAP(bars, futureBars, F(0), F(1), I(2), p[3].ParseEnum<AnchoredVWAPRule>(), I(4));
                    break;

                default:
                    throw new UnknownFormulaException(function);
            }
            return v;
        }
    }
}

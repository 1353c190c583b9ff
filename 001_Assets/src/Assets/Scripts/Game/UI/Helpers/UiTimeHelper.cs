/*
 * Formats time spans and dates into short display strings for the UI. The process-time formatters
 * read localized hour, minute and second suffixes from the StrategyGameInstance stored by
 * SetStrategyGameInstance, so that setter has to be called first; until then they return "error".
 * The font-size variant wraps each suffix in rich-text size tags, and the line-break variant
 * builds on it by turning its spaces into newlines. The refresh and clock formatters need no
 * instance and use fixed colon-separated layouts.
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    using System;

    /// <summary>Хелпер для работы со временем. <see cref="UiTimeHelper"/></summary>
    public static class UiTimeHelper
    {
        /// <summary>
        /// Source of localization strings for the process-time formatters; stays null until
        /// SetStrategyGameInstance is called, and a later call replaces it.
        /// </summary>
        private static StrategyGameInstance strategyGameInstance;

        public static void SetStrategyGameInstance(StrategyGameInstance instance)
        {
            strategyGameInstance = instance;
        }

        /// <summary>Преобразует время в строку с формате 00ч 00м 00с.</summary>
        /// <param name="time">Интервал времени.</param>
        public static string ParseProcessTime(TimeSpan time)
        {
            if (strategyGameInstance == null)
            {
                return "error";
            }

            // Hours come from TotalHours, so days fold in: 1 day 2 h gives 26 hours. Hours print
            // unpadded and later units are padded to two digits. With hours present, nonzero
            // seconds force minutes to appear too, so 1 h 0 m 5 s gives 1, 00, 05 with their
            // suffixes, while 1 h 5 m 0 s gives 1 and 05 only. Below an hour, 3 m 7 s gives 3 and
            // 07. A zero or negative span matches no branch and yields an empty string.
            var hours = (int)time.TotalHours;
            var minutes = time.Minutes;
            var seconds = time.Seconds;

            var result = string.Empty;

            if (hours > 0)
            {
                result += hours + strategyGameInstance.GameData.LocalizationStrings.TimeHourShort();
                if (seconds > 0)
                {
                    result += string.Format("{0:D2}" + strategyGameInstance.GameData.LocalizationStrings.TimeMinuteShort(), minutes);
                    result += string.Format("{0:D2}" + strategyGameInstance.GameData.LocalizationStrings.TimeSecondShort(), seconds);
                }
                else if (minutes > 0)
                {
                    result += string.Format("{0:D2}" + strategyGameInstance.GameData.LocalizationStrings.TimeMinuteShort(), minutes);
                }
            }
            else if (hours == 0)
            {
                if (minutes > 0)
                {
                    result += minutes + strategyGameInstance.GameData.LocalizationStrings.TimeMinuteShort();
                    if (seconds > 0)
                    {
                        result += string.Format("{0:D2}" + strategyGameInstance.GameData.LocalizationStrings.TimeSecondShort(), seconds);
                    }
                }
                else if (seconds > 0)
                {
                    result += seconds + strategyGameInstance.GameData.LocalizationStrings.TimeSecondShort();
                }
            }

            // TrimEnd drops any trailing whitespace the localized suffixes carry.
            return result.TrimEnd();
        }

        /// <summary>Преобразует время в строку с формате 00ч 00м 00с с тэгами размера шрифта</summary>
        /// <param name="time">Интервал времени.</param>
        public static string ParseProcessTime(TimeSpan time, int fontSize)
        {
            if (strategyGameInstance == null)
            {
                return "error";
            }

            // Same branch rules as the plain overload, but each suffix sits inside <size=fontSize>
            // tags and some units are followed by a space; for 2 h 15 m 0 s with size 20 the
            // result is 2, the hour suffix wrapped in size-20 tags, a space, then 15 and the
            // wrapped minute suffix.
            var hours = (int)time.TotalHours;
            var minutes = time.Minutes;
            var seconds = time.Seconds;

            var result = string.Empty;

            if (hours > 0)
            {
                result += hours + "<size=" + fontSize + ">" + strategyGameInstance.GameData.LocalizationStrings.TimeHourShort() + "</size> ";
                if (seconds > 0)
                {
                    result += string.Format("{0:D2}<size=" + fontSize + ">" + strategyGameInstance.GameData.LocalizationStrings.TimeMinuteShort() + "</size> ", minutes);
                    result += string.Format("{0:D2}<size=" + fontSize + ">" + strategyGameInstance.GameData.LocalizationStrings.TimeSecondShort() + "</size> ", seconds);
                }
                else if (minutes > 0)
                {
                    result += string.Format("{0:D2}<size=" + fontSize + ">" + strategyGameInstance.GameData.LocalizationStrings.TimeMinuteShort() + "</size>", minutes);
                }
            }
            else if (hours == 0)
            {
                if (minutes > 0)
                {
                    result += minutes + "<size=" + fontSize + ">" + strategyGameInstance.GameData.LocalizationStrings.TimeMinuteShort() + "</size> ";
                    if (seconds > 0)
                    {
                        result += string.Format("{0:D2}<size=" + fontSize + ">" + strategyGameInstance.GameData.LocalizationStrings.TimeSecondShort() + "</size>", seconds);
                    }
                }
                else if (seconds > 0)
                {
                    result += seconds + "<size=" + fontSize + ">" + strategyGameInstance.GameData.LocalizationStrings.TimeSecondShort() + "</size>";
                }
            }

            // TrimEnd removes the space left after the last unit's closing tag.
            return result.TrimEnd();
        }

        /// <summary>Преобразует время в строку с формате 00ч 00м 00с с тэгами размера шрифта и тэгами заменяющими пробелы между ч и мин на новую строку</summary>
        /// <param name="time">Интервал времени.</param>
        public static string ParseProcessTimeWithLineBreak(TimeSpan time, int fontSize)
        {
            // Every space becomes a newline, including any inside the localized suffixes, so units
            // separated by a space land on separate lines.
            return ParseProcessTime(time, fontSize).Replace(" ", "\n");
        }

        /// <summary>Преобразует интервал времени в строку формата 00:00:00.</summary>
        /// <param name="timeSpan">Интервал времени.</param>
        public static string ParseTimeToRefresh(TimeSpan timeSpan)
        {
            // Hours are unpadded and taken from TotalHours, so 1 day 2 h 3 m 4 s prints 26:03:04.
            return string.Format("{0}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
        }

        public static string ParseDateShort(DateTime date)
        {
            // ToLocalTime converts to the device's time zone; a value of Local kind is left as is
            // and one of Unspecified kind is treated as UTC. A local time of 9:05 prints as 9:05
            // with an unpadded hour.
            date = date.ToLocalTime();
            return string.Format("{0}:{1:D2}", date.Hour, date.Minute);
        }

        public static string ParseDateLong(DateTime date)
        {
            // Same conversion as ParseDateShort with seconds added, so 14:07:03 prints as
            // 14:07:03.
            date = date.ToLocalTime();
            return string.Format("{0}:{1:D2}:{2:D2}", date.Hour, date.Minute, date.Second);
        }
    }
}

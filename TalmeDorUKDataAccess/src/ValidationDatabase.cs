/*
 * Turns settings rows into ValidationModel rows. SaveValidationsAsync runs one transaction: when
 * lastSyncedDate equals the default date it empties the table first, then for each setting it
 * either deletes by ID or parses the setting with MapSettingToValidationModel and inserts or
 * updates by ID. A setting's key is read as "Group.Field" and its value as pipe-separated
 * "Key:Value" pairs, so one badly formed setting throws and rolls back the whole batch.
 */
using System;
using System.Threading.Tasks;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;

namespace TalmeDor.UK.DataAccess
{
    public class ValidationDatabase : BaseDatabase
    {
        private void MapSettingToValidationModel(SettingsModel setting, ValidationModel validationData)
        {
            validationData.ID = setting.SettingId;
            // The key must hold a dot, or reading the second part throws; only the first two parts
            // are used, e.g. "A.B.C" gives group A and field B.
            string[] groupAndField = setting.SettingsKey.Split('.');
            validationData.GroupName = groupAndField[0];
            validationData.Field = groupAndField[1];

            // A null value leaves every flag, limit and the expression at the model's defaults.
            string[] validationItems = setting.SettingsValue?.Split('|');
            if (validationItems?.Length > 0)
            {
                // itemStart is the offset of the current item within the whole value. E.g. for
                // "IsRequiredKey:true|RegxKey:^a|b$" the first item is 18 characters, so the
                // second starts at 19, and the regex case takes Substring(19 + 7 + 1 = 27), which
                // is "^a|b$".
                int itemStart = 0;
                foreach (var item in validationItems)
                {
                    // The split stops at the first colon, so a value may contain colons. A known
                    // key with no colon makes reading the second element throw, while an unknown
                    // key, such as the leftover "b$" fragment, is ignored.
                    var keyAndValue = item?.ToString().Split(new[] { ':' }, 2);
                    if (keyAndValue?.Length > 0)
                    {
                        switch (keyAndValue[0])
                        {
                            case "IsRequiredKey":
                                // Convert.ToBoolean accepts only "true" or "false" in any case and
                                // throws FormatException on other text.
                                validationData.IsRequired = Convert.ToBoolean(keyAndValue[1]);
                                break;
                            case "IsDisabled":
                                validationData.IsDisabled = Convert.ToBoolean(keyAndValue[1]);
                                break;
                            case "MinimumValueKey":
                                validationData.MinimumValue = Convert.ToDouble(keyAndValue[1]);
                                break;
                            case "MaximumValueKey":
                                validationData.MaximumValue = Convert.ToDouble(keyAndValue[1]);
                                break;
                            // The expression is taken from just after this pair's colon up to the
                            // end of the whole value, so pipes inside a pattern are kept. This
                            // assumes the regex key comes last.
                            case "RegxKey":
                                validationData.RegularExpression = setting.SettingsValue.Substring(itemStart + keyAndValue[0].Length + 1)?.Trim();
                                break;
                        }
                    }

                    // Adds one for the pipe the split removed, so the offset stays aligned with
                    // the original string.
                    itemStart += item.Length + 1;
                }
            }
        }

        public async Task SaveValidationsAsync(SettingsDTO validationSettings, DateTimeOffset lastSyncedDate)
        {
            await DataBaseConnection.SqlConnection.RunInTransactionAsync((transaction) =>
            {
                // The default date means no earlier sync, so the table is emptied and rebuilt from
                // this batch.
                if (lastSyncedDate == GenericMethods.GetDefaultDateTime())
                {
                    transaction.Execute("DELETE FROM ValidationModel");
                }

                foreach (SettingsModel item in validationSettings.Settings)
                {
                    if (item.IsDeleted)
                    {
                        // A deleted setting removes its row by ID; if no such row exists the
                        // delete changes nothing.
                        transaction.Execute("DELETE FROM ValidationModel WHERE ID = ?", item.SettingId);
                    }
                    else
                    {
                        var validation = new ValidationModel();

                        // Mapping runs before the existence check, so a malformed setting throws
                        // and rolls back the batch, even when it would only update.
                        MapSettingToValidationModel(item, validation);

                        // SELECT 1 is used only as an existence test; a non-null result means a
                        // row with this ID is already stored.
                        var existingIdForValidation = transaction.FindWithQuery<ValidationModel>("SELECT 1 FROM ValidationModel WHERE ID = ?", item.SettingId);

                        if (existingIdForValidation == null)
                        {
                            transaction.Execute("INSERT INTO ValidationModel(ID, GroupName, Field, MinimumValue, MaximumValue, IsRequired, IsDisabled, RegularExpression) VALUES (?, ?, ?, ?, ?, ?, ? , ? )",
                                validation.ID,
                                validation.GroupName,
                                validation.Field,
                                validation.MinimumValue,
                                validation.MaximumValue,
                                validation.IsRequired,
                                validation.IsDisabled,
                                validation.RegularExpression);
                        }
                        else
                        {
                            // The update rewrites group and field as well, so a setting whose key
                            // changed moves its row under the same ID.
                            transaction.Execute("UPDATE ValidationModel SET GroupName = ?, Field = ?, MinimumValue = ?, MaximumValue = ?, IsRequired = ?, IsDisabled = ?, RegularExpression = ? WHERE ID = ?",
                                validation.GroupName,
                                validation.Field,
                                validation.MinimumValue,
                                validation.MaximumValue,
                                validation.IsRequired,
                                validation.IsDisabled,
                                validation.RegularExpression,
                                validation.ID);
                        }
                    }
                }
            });
        }
    }
}

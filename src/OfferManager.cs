/*
 * Looks up special offers by bank SKU from the offer service and filters out missing or expired
 * ones.
 */
using System;
using UnityEngine;

internal static class OfferManager {
    /// <summary>
    /// Only bank entries with zero Action and zero Chest count; of their live offers, the one with
    /// the earliest finishedAt is returned, or null if there are none.
    /// </summary>
    public static SpecialOffer GetNearestOffer() {
        SpecialOffer nearOffer = null;
        foreach (BankModel model in DataStorage.Bank) {
            if (model.Action == 0 && model.Chest == 0) {
                SpecialOffer offer = GameOfWhales.Instance.GetSpecialOffer(model.SKU);
                if (!IsExpired(offer)) {
                    if (nearOffer == null || nearOffer.finishedAt > offer.finishedAt) {
                        nearOffer = offer;
                    }
                }
            }
        }
        return nearOffer;
    }

    private static bool IsExpired(SpecialOffer offer) {
        if (offer == null) {
            return true;
        }

        // finishedAt is turned into Unix seconds to compare with the current timestamp, so an
        // offer ending exactly now still counts as live.
        var expTime = (int)(offer.finishedAt.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
        return expTime < UnixTimeStamp.TimeStamp;
    }

    public static SpecialOffer GetOffer(string sku) {
        SpecialOffer offer = GameOfWhales.Instance.GetSpecialOffer(sku);
        if (!IsExpired(offer)) {
            return offer;
        }
        return null;
    }
}

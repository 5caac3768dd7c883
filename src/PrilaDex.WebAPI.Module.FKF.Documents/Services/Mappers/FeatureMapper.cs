/*
 * Converts feature data for the documents module: it reads the "typ" value from a CPCecha cursor,
 * either at the current row or across all rows into a list, and copies FeatureModel records into
 * Feature view models singly or in bulk.
 */
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;
using System.Collections.Generic;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.Mappers
{
    public class FeatureMapper : IFeatureMapper
    {
        public int? Map(CPCecha feature)
        {
            if (feature is null)
            {
                return null;
            }

            // Reads "typ" from whichever row the cursor currently points at; MapList uses this to
            // read each row as it advances.
            return feature["typ"];
        }

        public List<int> MapList(CPCecha featureModels)
        {
            if (featureModels is null)
            {
                return null;
            }

            List<int> features = new List<int>();
            // Rewinds first, so every row is read wherever the cursor was left; afterwards the
            // cursor stays at end-of-file.
            featureModels.MoveFirst();

            while (featureModels.EOF == 0)
            {
                int? model = Map(featureModels);

                // Rows whose "typ" yields no value are skipped, so the list can be shorter than
                // the row count.
                if (model.HasValue)
                {
                    features.Add(model.Value);
                }

                featureModels.MoveNext();
            }

            return features;
        }

        public Feature Map(FeatureModel model)
        {
            if (model == null)
            {
                return null;
            }

            return new Feature
            {
                Id = model.Oid,
                YearId = model.YearOid,
                Name = model.Name,
                Description = model.Description,
                BufferOnly = model.BufferOnly
            };
        }

        public List<Feature> Map(IEnumerable<FeatureModel> models)
        {
            if (models == null)
            {
                return null;
            }

            List<Feature> viewModel = new List<Feature>();

            foreach (var model in models)
            {
                // A null element maps to null, so the result keeps one entry per input, nulls
                // included.
                viewModel.Add(Map(model));
            }

            return viewModel;
        }
    }
}

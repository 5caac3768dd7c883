/*
 * Declares mappings from CPCecha to integers and from FeatureModel to Feature, each in a single
 * and a list form.
 */
using System.Collections.Generic;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Module.FKF.Documents.Models;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers
{
    public interface IFeatureMapper
    {
        /// <summary>
        /// Returns a nullable int, so a single mapping may give no value.
        /// </summary>
        int? Map(CPCecha feature);
        /// <summary>
        /// Takes one CPCecha rather than a collection, yet returns a list of non-nullable ints.
        /// </summary>
        List<int> MapList(CPCecha featureModels);
        Feature Map(FeatureModel model);
        List<Feature> Map(IEnumerable<FeatureModel> models);
    }
}

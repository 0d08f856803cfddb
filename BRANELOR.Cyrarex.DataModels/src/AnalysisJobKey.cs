using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BRANELOR.Cyrarex.DataModels;
using AnalysisInteraction = BRANELOR.Cyrarex.DataModels.AnalysisInteraction;

/// <summary>
/// Identifies an analysis job request by its settings.
/// </summary>
sealed class AnalysisJobKey
{
    /// <summary>
    /// Cached hash; zero means not yet computed, so a string whose hash is really zero is
    /// recomputed on every call.
    /// </summary>
    int _hashCode;
    readonly string _name;
    readonly bool _postProcessingOnly;
    readonly bool _runDependents;
    /// <summary>
    /// The file sequence is stored as given, not copied; changing it after the hash is cached
    /// leaves the stale hash in place.
    /// </summary>
    readonly IEnumerable<string> _files;
    readonly AnalysisInteraction.JobTypes _jobType;
    readonly string _jobRoot;
    readonly bool _verbose;
    readonly Action<Guid, string> _callback;

    public AnalysisJobKey(string name, bool postProcessingOnly, IEnumerable<string> files,
        AnalysisInteraction.JobTypes jobType, string jobRoot, bool verbose, bool runDependents,
        Action<Guid, string> callback)
    {
        _name = name;
        _postProcessingOnly = postProcessingOnly;
        _runDependents = runDependents;
        _files = files;
        _jobType = jobType;
        _jobRoot = jobRoot;
        _verbose = verbose;
        _callback = callback;
    }

    public string GetName()
    {
        return _name;
    }

    public bool GetPostProcessingOnly()
    {
        return _postProcessingOnly;
    }

    public bool GetRunDependents()
    {
        return _runDependents;
    }

    public IEnumerable<string> GetFiles()
    {
        return _files;
    }

    public AnalysisInteraction.JobTypes GetJobType()
    {
        return _jobType;
    }

    public string GetJobRoot()
    {
        return _jobRoot;
    }

    public bool GetVerbose()
    {
        return _verbose;
    }

    public Action<Guid, string> GetCallback()
    {
        return _callback;
    }

    /// <summary>
    /// Builds the hash from name, post-processing flag, files in order, job type, root and
    /// verbosity. Dependents and the callback are left out, so keys differing only in those hash
    /// alike. Equals compares these settings and the dependents flag, but not the callback. A
    /// null file sequence throws here.
    /// </summary>
    public override int GetHashCode()
    {
        if (_hashCode == 0)
        {
            StringBuilder builder = new StringBuilder(GetName());
            builder.Append(GetPostProcessingOnly());
            foreach (string file in GetFiles())
            {
                builder.Append(file);
            }
            builder.Append(GetJobType());
            builder.Append(GetJobRoot());
            builder.Append(GetVerbose());
            _hashCode = builder.ToString().GetHashCode();
        }
        return _hashCode;
    }

    public override bool Equals(object obj)
    {
        AnalysisJobKey other = obj as AnalysisJobKey;
        if (other == null)
        {
            return false;
        }
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        return _name == other._name && _postProcessingOnly == other._postProcessingOnly
            && _runDependents == other._runDependents && _jobType == other._jobType
            && _jobRoot == other._jobRoot && _verbose == other._verbose
            && (ReferenceEquals(_files, other._files)
                || (_files != null && other._files != null && _files.SequenceEqual(other._files)));
    }
}

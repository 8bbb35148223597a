/*
 * Base for the objective commands. It holds the objective, locks while a request is pending and,
 * on answer, merges the server's Objectives array into DataStorage.Objectives by index. Existing
 * entries are updated in place, extra ones are appended, and local entries beyond the server's
 * count are kept.
 */
using utils;

// обработка заданий (основа)
internal class CmdObjective : NetCommand
{
    protected readonly UserObjective Objective;

    protected CmdObjective(UserObjective objective)
    {
        Objective = objective;
        NeedLock = true;
    }

    public override bool OnComplete(JSONNode answer, JSONArray errors)
    {
        if (answer["Objectives"] != null)
        {
            var objs = answer["Objectives"];
            var data = objs.AsArray;
            for (int i = 0; i < data.Count; i++)
            {
                if (i >= DataStorage.Objectives.Count)
                    DataStorage.Objectives.Add(UserObjective.FromJson(data[i]));
                else
                    DataStorage.Objectives[i].Update(data[i]);
            }
        }

        return base.OnComplete(answer, errors);
    }
}

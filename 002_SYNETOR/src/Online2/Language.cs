/*
 * Language values are explicit and none is 0, so default(Language) names no member.
 */
namespace SYNETOR.Online2 {

    public enum Language {
        Chinese = 4,
        English = 9,
        Spanish = 10,
        French = 12
    }
}
